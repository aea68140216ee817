using Dalririo.Ponto.Rep.BaseRepository.Configuracao;
using Dalririo.Ponto.Rep.Infra;

namespace Dalririo.Ponto.Rep.Repository.Helpers
{
    /// <summary>
    /// Reads the database name, address, user, password and port from the settings.
    /// </summary>
    public class ConfiguracaoBanco : BaseRepository.Configuracao.ConfiguracaoBanco
    {
        public override BaseRepository.Configuracao.ConfiguracaoBanco RetornarConfiguracao()
        {
            NomeBanco = Config.Retornar("BancoNome");
            Endereco = Config.Retornar("BancoEndereco");
            Usuario = Config.Retornar("BancoUsuario");
            Senha = Config.Retornar("BancoSenha");
            Porta = Config.Retornar("BancoPorta");
            return this;
        }
    }
}
