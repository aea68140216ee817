/*
 * Maps one log entry for a clock, stamped with a time and a text.
 */
using System;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class Log
    {
        public const string NomeTabela = "APO905";

        public Log()
        {
        }

        /// <summary>
        /// Stamps Data with DateTime.Now, which is local time, at construction.
        /// </summary>
        public Log(int codigoRelogio, String conteudo)
        {
            CodigoRelogio = codigoRelogio;
            Data = DateTime.Now;
            Conteudo = conteudo;
        }

        public virtual int Id { get; set; }
        public virtual int CodigoRelogio { get; set; }
        public virtual DateTime Data { get; set; }
        public virtual string Conteudo { get; set; }
    }
}
