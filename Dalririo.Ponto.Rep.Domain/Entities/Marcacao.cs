/*
 * A punch read from a clock. Date and time are kept as numbers in yyyyMMdd and H.mm form, and
 * DataHoraBatida converts between that form and DateTime.
 */
using Dalririo.Ponto.Rep.Domain.Enum;
using System;
using System.Globalization;

namespace Dalririo.Ponto.Rep.Domain.Entities
{
    public class Marcacao
    {
        public long Coletor { get; set; }
        public long NumeroFabricacaoRelogio { get; set; }
        public long Nsr { get; set; }
        public long DataBatida { get; set; }
        public decimal HoraBatida { get; set; }
        public long Funcionario { get; set; }
        public virtual DateTime? DataHoraBatida {
            get
            {
                // Joins the date digits with the time written as four digits: HoraBatida 8.05
                // gives 805 and then "0805". Any value that fails to parse, including the zeros
                // written for null, yields null.
                if(DateTime.TryParseExact(DataBatida.ToString() + ((HoraBatida * 100).ToString("F0")).PadLeft(4, '0'), 
                    "yyyyMMddHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out DateTime data))
                {
                    return data;
                }

                return null;
            }
            set
            {
                if (value != null)
                {
                    var valor = value.Value;
                    // Seconds are dropped and minutes become hundredths, so 14:30 gives HoraBatida
                    // 14.30.
                    DataBatida = valor.Day + valor.Month * 100 + valor.Year * 10000;
                    HoraBatida = valor.Hour + (decimal)valor.Minute / 100; 
                }
                else
                {
                    DataBatida = 0;
                    HoraBatida = 0;
                }
            }
        }
        public long Empresa { get; set; }
        public long Filial { get; set; }
        public decimal DataRegistro { get; set; }
        public decimal HoraRegistro { get; set; }
        public OrigemBatida OrigemBatida { get; set; } = OrigemBatida.Relogio;
    }
}
