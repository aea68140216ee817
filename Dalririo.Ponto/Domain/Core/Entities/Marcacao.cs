using System;
using System.Globalization;
using Dalririo.Ponto.Rep.Domain.Core.Enums;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class Marcacao
    : Base<Marcacao>
    {
        public const string NomeTabela = "APO216";

        /// <summary>
        /// Defaults describe a clock punch that has not been collected yet; OrigemMovimento mirrors
        /// OrigemBatida as its character 'R'.
        /// </summary>
        public Marcacao()
        {
            this.OrigemBatida = OrigemBatida.Relogio;
            this.OrigemMovimento = (char)this.OrigemBatida;
            this.StatusColeta = StatusColeta.NaoColetada;
            this.BatidaAlocada = false;
            this.TipoMovimento = 'P';
            this.Geolocalizacao = string.Empty;
            this.Gmt = string.Empty;
        }

        public long Empresa { get; set; }
        public long Funcionario { get; set; }
        public long Estabelecimento { get; set; }

        public long Nsr { get; set; }

        public OrigemBatida OrigemBatida { get; set; }

        /// <summary>
        /// Date as a yyyyMMdd number, e.g. 20240315.
        /// </summary>
        public long DataBatida { get; set; }

        public decimal FuncaoRelogio { get; set; }

        /// <summary>
        /// Time as hours.minutes, e.g. 14.05 means 14:05, not a fraction of an hour.
        /// </summary>
        public decimal HoraBatida { get; set; }

        public decimal SequenciaMovimento { get; set; }

        public StatusColeta StatusColeta { get; set; }

        public bool BatidaAlocada { get; set; }

        public long Cracha { get; set; }

        public long NumeroFabricacaoRelogio { get; set; }

        public decimal CodigoRelogio { get; set; }

        public decimal MCO_VAL_FUN { get; set; }

        public char OrigemMovimento { get; set; }

        public char TipoMovimento { get; set; }

        public string Geolocalizacao { get; set; }

        public string Gmt { get; set; }

        public decimal DataRegistro { get; set; }

        public decimal HoraRegistro { get; set; }

        /// <summary>
        /// Rebuilds the timestamp from the two numeric fields; seconds are not stored, so they are
        /// lost on a round trip.
        /// </summary>
        public virtual DateTime? DataHoraBatida
        {
            get
            {
                // 14.05 * 100 gives "1405" and 9.3 gives "930", padded to "0930", producing
                // yyyyMMddHHmm. An invalid date such as DataBatida 0 returns null.
                if (DateTime.TryParseExact(
                        this.DataBatida.ToString() +
                        (this.HoraBatida * 100).ToString("F0").PadLeft(4, '0'),
                        "yyyyMMddHHmm",
                        CultureInfo.InvariantCulture,
                        DateTimeStyles.None,
                        out var dataHora))
                {
                    return dataHora;
                }

                return null;
            }

            set
            {
                if (value.HasValue)
                {
                    var valor = value.Value;

                    // 2024-03-15 gives 15 + 300 + 20240000 = 20240315.
                    DataBatida = valor.Day + (valor.Month * 100) + (valor.Year * 10000);
                    // The decimal cast keeps the minutes as a fraction: 9:30 gives 9.30.
                    HoraBatida = valor.Hour + ((Decimal)valor.Minute / 100);
                    return;
                }

                // Null clears both fields to zero, which the getter turns back into null.
                DataBatida = 0;
                HoraBatida = Decimal.Zero;
            }
        }

        /// <summary>
        /// Same conversion as the property setter, for a non-null value.
        /// </summary>
        public void SetDataHoraBatida(DateTime valor)
        {
            DataBatida = valor.Day + (valor.Month * 100) + (valor.Year * 10000);
            HoraBatida = valor.Hour + ((Decimal)valor.Minute / 100);
        }

        /// <summary>
        /// Key fields must match those in Equals; Nsr, clock and status do not take part.
        /// </summary>
        public override int GetHashCode()
        {
            return GetHashCode(
            this.Empresa,
            Estabelecimento,
            this.Funcionario,
            DataBatida,
            HoraBatida,
            FuncaoRelogio,
            SequenciaMovimento);
        }

        /// <summary>
        /// Overrides the key comparison in Base with an exact field comparison.
        /// </summary>
        public override bool Equals(object obj)
        {
            var item = obj as Marcacao;

            if (item == null)
                return false;

            return this.Empresa == item.Empresa
                && Estabelecimento == item.Estabelecimento
                && this.Funcionario == item.Funcionario
                && DataBatida == item.DataBatida
                && HoraBatida == item.HoraBatida
                && FuncaoRelogio == item.FuncaoRelogio
                && SequenciaMovimento == item.SequenciaMovimento;
        }
    }
}
