/*
 * Maps Log entries keyed by LOG_COD_LOG, each tied to a clock code with a date and content.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class LogMap : BaseMap<Log>
    {
        public LogMap() : base(Log.NomeTabela)
        {
            Id(a => a.Id, "LOG_COD_LOG");
            Map(a => a.CodigoRelogio, "LOG_COD_REP");
            Map(a => a.Data, "LOG_DT_LOG");
            Map(a => a.Conteudo, "LOG_CONTEUDO");
        }
    }
}
