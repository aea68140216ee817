/*
 * Wraps a DateTime so Newtonsoft.Json writes it as separate integer fields for day, month, year,
 * hour, minute and second, while the DateTime itself stays out of the JSON.
 */
using System;
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class DataHora
    {
        [JsonProperty("day")]
        public int Dia => Data.Day;
        [JsonProperty("month")]
        public int Mes => Data.Month;
        [JsonProperty("year")]
        public int Ano => Data.Year;
        [JsonProperty("hour")]
        public int Hora => Data.Hour;
        [JsonProperty("minute")]
        public int Minuto => Data.Minute;
        [JsonProperty("second")]
        public int Segundo => Data.Second;
        /// <summary>
        /// The six serialized getters all read from Data, so assigning it changes every field at
        /// once.
        /// </summary>
        [JsonIgnore]
        public DateTime Data { get; set; }

        public DataHora(DateTime dataHora)
        {
            Data = dataHora;
        }

        public DataHora()
        {
            // DateTime.Now is local time, so the fields carry the machine's local clock.
            Data = DateTime.Now;
        }

    }
}
