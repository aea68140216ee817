/*
 * Subclass of the domain Funcionario that adds flat, storage-shaped properties. Dates become
 * yyyyMMdd Decimals with 0 for none, numeric fields become Decimal, and the collector list becomes
 * a semicolon-joined string. Each underscore property has no field of its own: it reads and
 * converts the inherited domain property, and writing it converts the value and sets that property
 * at once.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    internal class FuncionarioSetter : Domain.Entities.Funcionario
    {
        public Decimal _dataEnviado 
        { 
            get    => DateToDecimal(this.DataEnviado);
            set => this.DataEnviado = DecimalToDate(value);
        }

        public Decimal _dataNascimento
        {
            get => DateToDecimal(this.DataNascimento);
            set => this.DataNascimento = DecimalToDate(value);
        }

        public Decimal _dataAdmissao
        {
            // DataAdmissao is not nullable, so a stored 0 becomes DateTime.MinValue, which is
            // written back as 0.
            get => DateToDecimal(this.DataAdmissao == DateTime.MinValue ? (DateTime?)null : this.DataAdmissao);
            set => this.DataAdmissao = DecimalToDate(value).GetValueOrDefault();
        }

        public Decimal _dataDemissao
        {
            get => DateToDecimal(this.DataDemissao);
            set => this.DataDemissao = DecimalToDate(value);
        }

        /// <summary>
        /// Round-trips through GetStringColetores and SetColetores, so a list {1, 2} reads as
        /// "01;02;" and that text writes back as {1, 2}.
        /// </summary>
        public String _coletores
        {
            get => this.GetStringColetores(this.Coletores);
            set => this.Coletores = this.SetColetores(value);
        }

        public Decimal _empresa
        {
            get => this.Empresa;
            // The cast drops any fraction toward zero and throws OverflowException when the
            // Decimal is outside the Int64 range. The same holds for the other numeric setters
            // below.
            set => this.Empresa = (Int64)value;
        }

        public Decimal _filial 
        {
            get => this.Filial;
            set => this.Filial = (Int64)value;
        }

        public Decimal _matricula
        {
            get => this.Matricula;
            set => this.Matricula = (Int64)value;
        }

        public Decimal _pis
        {
            get => this.Pis;
            set => this.Pis = (Int64)value;
        }

        public Decimal _cracha
        {
            get => this.Cracha;
            set => this.Cracha = (Int64)value;
        }

        public Decimal _senha
        {
            get => this.Senha;
            set => this.Senha = (Int64)value;
        }

        public Char _Tipo
        {
            get => this.Tipo;
            set => this.Tipo = value;
        }

        /// <summary>
        /// Null maps to 0; any other date becomes its eight yyyyMMdd digits as a number.
        /// </summary>
        private Decimal DateToDecimal(DateTime? date)
        {
            if (!date.HasValue)
                return 0M;

            return Decimal.Parse(date.Value.ToString("yyyyMMdd"));
        }

        /// <summary>
        /// The inverse of DateToDecimal: 0 or less gives null. A value that is not a valid yyyyMMdd
        /// date after rounding with "F0" throws FormatException.
        /// </summary>
        private DateTime? DecimalToDate(Decimal date)
        {
            DateTime? dataEnviado = null;

            if (date > 0)
                dataEnviado = DateTime.ParseExact(date.ToString("F0"), "yyyyMMdd", System.Globalization.CultureInfo.InvariantCulture);

            return dataEnviado;
        }

        private IList<Int64> SetColetores(String coletores)
        {
            List<Int64> retCol = new List<Int64>();

            // Split on semicolons, so "01;02;" gives {1, 2}; an unparseable code adds 0 and a null
            // argument gives an empty list.
            foreach (String coletor in (coletores ?? String.Empty).Split(new[] { ';' }, StringSplitOptions.RemoveEmptyEntries))
            {
                Int64.TryParse(coletor, out Int64 iRetCol);
                retCol.Add(iRetCol);
            }

            return retCol;
        }

        /// <summary>
        /// Pads each code to at least two digits and ends every entry with a semicolon: {1, 12,
        /// 123} gives "01;12;123;". An empty list gives "", while null stays null.
        /// </summary>
        private String GetStringColetores(IList<Int64> coletores)
        {
            if (coletores == null)
                return null;

            StringBuilder sretCol = new StringBuilder();

            foreach(Int64 i in coletores)
                sretCol.Append(i.ToString().PadLeft(2, '0')).Append(';');

            return sretCol.ToString();
        }
    }
}
