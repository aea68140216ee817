/*
 * Status entity recording, per CodigoRelogio, an integer Tipo, a timestamp, an integer
 * StatusOperacao and Observacao text. It carries no logic.
 */
using System;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class Status : Base<Status>
    {
        public const string NomeTabela = "APO906";

        public virtual Int32 CodigoRelogio { get; set; }
        public virtual Int32 Tipo { get; set; }
        public virtual DateTime Data { get; set; }
        public virtual Int32 StatusOperacao { get; set; }
        public virtual String Observacao { get; set; }
    }
}
