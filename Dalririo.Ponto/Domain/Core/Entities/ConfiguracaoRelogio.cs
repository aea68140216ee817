/*
 * Describes one time clock and how to reach it: network address, port, credentials and serial
 * number. It also holds an NSR counter and a log flag. It links to a company through EmpresaId and
 * maps to its own table, named by NomeTabela.
 */
using System;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class ConfiguracaoRelogio
    {
        public const string NomeTabela = "APO001";
        
        public Int64 Codigo { get; set; }
        public String Fabricante { get; set; }
        public String Modelo { get; set; }
        public String Ip { get; set; }
        public Int32 Porta { get; set; }
        public String Local { get; set; }
        /// <summary>
        /// Nsr is kept per clock here; EstabelecimentoRep also carries its own Nsr per company and
        /// clock pair.
        /// </summary>
        public Int64 Nsr { get; set; }
        public Int64 NumeroSerie { get; set; }
        public Int64 EmpresaId { get; set; }
        public String Usuario { get; set; }
        public String Senha { get; set; }
        public char GravarLog { get; set; }
    }
}
