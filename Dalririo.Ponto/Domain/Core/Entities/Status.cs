/*
 * Maps a status record for a clock operation, with type, time, result code and note.
 */
using System;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class Status
    {
        public const string NomeTabela = "APO906";

        public virtual int CodigoRelogio { get; set; }
        public virtual int Tipo { get; set; }
        public virtual DateTime Data { get; set; }
        public virtual int StatusOperacao { get; set; }
        public virtual string Observacao { get; set; }
    }
}
