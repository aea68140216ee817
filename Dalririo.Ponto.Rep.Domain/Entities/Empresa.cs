/*
 * Company registration data for a clock: the tax registration kind and number, the send status,
 * and the collector codes the company is linked to.
 */
using Dalririo.Ponto.Rep.Domain.Enum;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class Empresa
    {
        public long Id { get; set; }
        public string Local { get; set; }
        public string RazaoSocial { get; set; }
        public TipoInscricao TipoInscricao { get; set; }
        public long NumeroInscricao { get; set; }
        public StatusEnvioRep StatusEnvio { get; set; }
        public long[] Coletores { get; set; }
    }
}
