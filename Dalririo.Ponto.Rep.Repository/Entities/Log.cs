/*
 * Log entry entity: an Id, CodigoRelogio, a timestamp and free-text Conteudo. It has no logic.
 */
using System;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class Log : Base<Log>
    {
        public const string NomeTabela = "APO905";

        public virtual Int32 Id { get; set; }
        public virtual Int32 CodigoRelogio { get; set; }
        public virtual DateTime Data { get; set; }
        public virtual String Conteudo { get; set; }
    }
}
