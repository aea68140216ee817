/*
 * Holds the database name, address, credentials and optional port that each connection subclass
 * turns into a connection string.
 */
namespace Dalririo.Ponto.Rep.BaseRepository.Configuracao
{
    public abstract class ConfiguracaoBanco
    {
        public string NomeBanco { get; set; }
        public string Endereco { get; set; }
        public string Usuario { get; set; }
        public string Senha { get; set; }
        public string Porta { get; set; }

        public abstract ConfiguracaoBanco RetornarConfiguracao();
    }
}
