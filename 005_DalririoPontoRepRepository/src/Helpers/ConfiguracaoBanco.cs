using Dalririo.Ponto.Rep.BaseRepository.Configuracao;

namespace Dalririo.Ponto.Rep.Repository.Helpers
{
    /// <summary>
    /// Inherits all behaviour from the base configuration.
    /// </summary>
    public class ConfiguracaoBanco : BaseRepository.Configuracao.ConfiguracaoBanco { }
}
