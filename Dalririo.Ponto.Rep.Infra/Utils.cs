using System.Linq;

namespace Dalririo.Ponto.Rep.Infra
{
    public static class Utils
    {
        /// <summary>
        /// Drops the leading zeros of each part of an IPv4 address ("192.168.001.010" gives
        /// "192.168.1.10"); with enderecoCompleto each part is padded to three digits instead.
        /// Anything that is not four numeric parts is returned trimmed.
        /// </summary>
        public static string FormatarIp(string ip, bool enderecoCompleto)
        {
            var partes = (ip ?? "").Trim().Split('.');
            if (partes.Length != 4 || partes.Any(x => x.Length == 0 || !x.All(char.IsDigit)))
                return (ip ?? "").Trim();
            return string.Join(".", partes.Select(x => enderecoCompleto ? int.Parse(x).ToString("000") : int.Parse(x).ToString()));
        }

        /// <summary>
        /// Keeps only the digits ("123.456.789-09" gives "12345678909").
        /// </summary>
        public static string RetiraFormatacao(string texto) => new string((texto ?? "").Where(char.IsDigit).ToArray());
    }
}
