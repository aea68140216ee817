using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Repository.Enum;
using System;
using System.Globalization;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    /// <summary>
    /// Punch record in APO216, with date and time split into numeric columns.
    /// </summary>
    public class Marcacao : Base<Marcacao>
    {
        public const string NomeTabela = "APO216";

        /// <summary>
        /// New punches default to typed-at-clock origin, not collected, and unallocated.
        /// </summary>
        public Marcacao()
            : base()
        {
            this.OrigemBatida = OrigemBatida.DigitadoRelogio;
            this.StatusColeta = StatusColeta.NaoColetada;
            this.BatidaAlocada = 0M;
        }

        public virtual Decimal Empresa { get; set; }
        public virtual Decimal Funcionario { get; set; }
        public virtual Decimal Estabelecimento { get; set; }
        public virtual Decimal Nsr { get; set; }
        public virtual Char _origemBatida { get; set; }
        /// <summary>
        /// Stored as the enum's character code, so enum values must be char-valued.
        /// </summary>
        public virtual OrigemBatida OrigemBatida 
        { 
            get => (OrigemBatida)this._origemBatida; 
            set => this._origemBatida = (Char)value; 
        }
        public virtual Decimal DataBatida { get; set; }
        public virtual Decimal FuncaoRelogio { get; set; }
        /// <summary>
        /// Hour and minute as H.MM, e.g. 8:05 is 8.05.
        /// </summary>
        public virtual Decimal HoraBatida { get; set; }
        public virtual Decimal SequenciaMovimento { get; set; }
        public virtual StatusColeta StatusColeta { get; set; }
        public virtual Decimal BatidaAlocada { get; set; }
        public virtual Decimal Cracha { get; set; }
        public virtual DateTime DataHoraBatida 
        { 
            // Builds "yyyyMMddHHmm", e.g. 20240315 and 8.05 give "202403150805"; invalid data
            // returns DateTime.MinValue, not an error.
            get 
            {
                if (DateTime.TryParseExact(this.DataBatida.ToString() + (this.HoraBatida * 100).ToString("F0").PadLeft(4, '0'), "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime dateValue))
                    return dateValue;

                return default(DateTime);
            }
            set
            {
                // 15 March 2024 becomes 20240315; seconds are discarded.
                this.DataBatida = value.Day + (value.Month * 100) + (value.Year * 10000);
                this.HoraBatida = value.Hour + (value.Minute / 100M);
            }
        }
        public virtual Decimal NumeroFabricacaoRelogio { get; set; }
        public virtual Decimal ColetorId { get; set; }
        public virtual Decimal DataRegistro { get; set; }
        public virtual Decimal HoraRegistro { get; set; }

        /// <summary>
        /// Hash covers every field of the punch's composite identity, including date, time,
        /// function and sequence.
        /// </summary>
        public override int GetHashCode()
        {
            return base.GetHashCode(this.Empresa, this.Estabelecimento, this.Funcionario, this.DataBatida, this.HoraBatida, this.FuncaoRelogio, this.SequenciaMovimento);
        }
    }
}
