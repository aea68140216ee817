/*
 * Carries the "server_verify" value as a public field, beside the "setdevinfo" command name
 * constant.
 */
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class SetDevInfo
    {
        [JsonProperty("cmd")] public const string CMD = "setdevinfo";

        [JsonProperty("server_verify")] public long ServerVerify;
    }
}
