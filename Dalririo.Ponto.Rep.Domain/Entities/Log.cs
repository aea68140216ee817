/*
 * An immutable log entry for a clock. The constructor stamps it with the local creation time and
 * leaves Id at its default.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class Log
    {
        public Log(int codigoRelogio, string conteudo)
        {
            this.CodigoRelogio = codigoRelogio;
            this.Conteudo = conteudo;
            this.Data = DateTime.Now;
        }

        public int Id { get; }
        public int CodigoRelogio { get; }
        public DateTime Data { get; }
        public string Conteudo { get; }
    }
}
