/*
 * Builds the "getalllog" request that asks a device for stored punch records, optionally bounded
 * by dates. Dates are written as yyyy-MM-dd text, and an unset "from" or "to" is dropped when the
 * command is serialized through ToJson.
 */
using System;
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Comandos
{
    public class BuscarRegistrosCommand
    {
        [JsonProperty("cmd")] public readonly string CMD = "getalllog";

        public BuscarRegistrosCommand()
        {
            DesdePrimeiroRegistro = true;
        }

        /// <summary>
        /// DateTime.MinValue counts as no date, the same as null, so either one leaves that end of
        /// the range unset.
        /// </summary>
        public BuscarRegistrosCommand(bool desdePrimeiroRegistro, DateTime? dataInicio, DateTime? dataFim)
        {            
            DesdePrimeiroRegistro = desdePrimeiroRegistro;
            
            if ( dataInicio != null && dataInicio != System.DateTime.MinValue )
                DataInicio = dataInicio.Value.ToString("yyyy-MM-dd");
            
            if ( dataFim != null && dataFim != System.DateTime.MinValue )
                DataFim = dataFim.Value.ToString("yyyy-MM-dd");
            
        }
        
        /// <summary>
        /// MinValue means read from the first record with no range at all; any other date starts
        /// the range on that day and closes it on a fixed far end date, while stn stays true in
        /// both cases.
        /// </summary>
        public BuscarRegistrosCommand(DateTime dataInicio)
        {
            if (dataInicio == DateTime.MinValue)
            {
                DesdePrimeiroRegistro = true;
                DataFim = null;
            }
            else
            {
                DataInicio = dataInicio.ToString("yyyy-MM-dd");
                DesdePrimeiroRegistro = true;
                DataFim = "2028-12-31";
            }
        }

        [JsonProperty("stn")] public bool DesdePrimeiroRegistro { get; private set; }
        [JsonProperty("from")] public string DataInicio { get; private set; }
        [JsonProperty("to")] public string DataFim { get; private set; }
    }
}
