/*
 * Picks the IConexaoRep implementation for a clock configuration by maker, and for TopData and
 * ControlId also by model name. Henry and EVO clocks share ConexaoHenry. The model test trims and
 * lower-cases the configured text and compares it with the enum member's name, also lower-cased,
 * so " InnerFace " selects ConexaoInnerFace.
 */
using Dalririo.Ponto.Rep.Connection.Connection.Rep;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;

namespace Dalririo.Ponto.Rep.Connection.Connection
{
    /// <summary>
    /// Chooses the clock connection by maker and model; null for a maker with no connection.
    /// </summary>
    public static class GerenciamentoConexao
    {
        public static IConexaoRep RetornaConexao(ConfiguracaoConexao configuracao)
        {
            switch (configuracao.Relogio.FabricanteRelogio)
            {
                case FabricanteRelogio.TopData:
                    // A null Modelo makes the left side null, which never equals the name, so a
                    // TopData clock without a model gets ConexaoInner.
                    return configuracao.Relogio.Modelo?.Trim().ToLower() == Topdata.InnerFace.ToString().ToLower()
                        ? new ConexaoInnerFace(configuracao)
                        : new ConexaoInner(configuracao);
                case FabricanteRelogio.Henry:
                case FabricanteRelogio.EVO:
                    return new ConexaoHenry(configuracao);
                case FabricanteRelogio.ControlId:
                    // Same rule as TopData: only a model matching iDFace gets the HTTP connection,
                    // and any other text or null gets ConexaoControlId.
                    return configuracao.Relogio.Modelo?.Trim().ToLower() == ControlId.iDFace.ToString().ToLower()
                        ? new ConexaoControlIdFace(configuracao)
                        : new ConexaoControlId(configuracao);
                default:
                    return null;
            }
        }
    }
}
