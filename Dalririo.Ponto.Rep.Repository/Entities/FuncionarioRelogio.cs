/*
 * Record of an employee sent to collectors. It holds badge, PIS and password numbers, a collector
 * string and a send date kept as a Decimal, which DataEnviado exposes as a nullable DateTime.
 */
using System;
using System.Globalization;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class FuncionarioRelogio
    {
        public const string NomeTabela = "APOREP";

        public virtual Int32 Id { get; set; }
        public virtual Decimal Empresa { get; set; }
        public virtual Decimal Estabelecimento { get; set; }
        public virtual Decimal Cracha { get; set; }
        public virtual Decimal Matricula { get; set; }
        public virtual String Nome { get; set; }
        public virtual Decimal Pis { get; set; }
        public virtual Decimal Senha { get; set; }
        public virtual String Coletores { get; set; }
        public virtual Decimal _dataEnviado { get; set; }
        public virtual Char Tipo { get; set; }

        public virtual DateTime? DataEnviado
        {
            get
            {
                DateTime? dataEnviado = null;

                // _dataEnviado holds an eight-digit yyyyMMdd number, and zero or less reads as
                // null. Digits that do not form a valid date in that pattern make ParseExact throw
                // FormatException.
                if (this._dataEnviado > 0)
                    dataEnviado = DateTime.ParseExact(this._dataEnviado.ToString("F0"), "yyyyMMdd", CultureInfo.InvariantCulture);

                return dataEnviado;
            }
            set
            {
                // Writing null stores 0, which reads back as null.
                this._dataEnviado = value.HasValue ? Decimal.Parse(value.Value.ToString("yyyyMMdd")) : 0M;
            }
        }
    }
}
