/*
 * Spreads one DateTime into separate day, month, year, hour, minute and second JSON fields; Data
 * itself is not serialized.
 */
using System;
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class DataHora
    {
        [JsonIgnore]
        public DateTime Data { get; set; }
        [JsonProperty("day")] public int Dia => Data.Day;
        [JsonProperty("month")] public int Mes => Data.Month;
        [JsonProperty("year")] public int Ano => Data.Year;
        [JsonProperty("hour")] public int Hora => Data.Hour;
        [JsonProperty("minute")] public int Minuto => Data.Minute;
        [JsonProperty("second")] public int Segundo => Data.Second;

        public DataHora(DateTime dataHora)
        {
            Data = dataHora;
        }
        
        /// <summary>
        /// Defaults to the local clock at construction; a time of 14:05:09 is sent as hour 14,
        /// minute 5, second 9.
        /// </summary>
        public DataHora()
        {
            Data = DateTime.Now;
        }
    }
}
