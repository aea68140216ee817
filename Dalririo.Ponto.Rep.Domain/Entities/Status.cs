/*
 * An immutable status record for one clock action. MarcacaoService passes TipoAcaoRep and
 * StatusAcaoRep values cast to int, and the constructor stamps the local time.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class Status
    {
        public Status(int codigoRelogio, int tipo, int status, string observacao)
        {
            this.CodigoRelogio = codigoRelogio;
            this.Tipo = tipo;
            this.Data = DateTime.Now;
            this.StatusOperacao = status;
            this.Observacao = observacao;
        }

        public int CodigoRelogio { get; }
        public int Tipo { get; }
        public DateTime Data { get; }
        public int StatusOperacao { get; }
        public string Observacao { get; }
    }
}
