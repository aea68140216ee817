/*
 * Builds the reply sent back to a connecting device, preset to ret "reg", result true and the
 * current local time.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class RespostaConexao : RespostaBase
    {
        [JsonIgnore] public const string RET = "reg";
        
        public RespostaConexao()
        {
            Ret = RET;
            Result = true;
            // Uses a 24-hour clock, so 2:05:09 PM is written as 14:05:09 after the date.
            CloudTime = System.DateTime.Now.ToString("yyyy-MM-dd HH:mm:ss");
        }

        [JsonProperty("ret")] public string Ret { get; set; }
        [JsonProperty("result")] public bool Result { get; set; }
        [JsonProperty("cloudtime")] public string CloudTime { get; set; }
    }
}
