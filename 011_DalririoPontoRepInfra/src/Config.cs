using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using System.Linq;

namespace Dalririo.Ponto.Rep.Infra
{
    /// <summary>
    /// Settings kept as "chave=valor" lines in the file &lt;nomeConfiguracao&gt;.config beside the
    /// executable (default wpe_rep.config). The file is read on every call; a missing key reads as "".
    /// </summary>
    public static class Config
    {
        public const string NomePadrao = "wpe_rep";

        private static string Arquivo(string nomeConfiguracao) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string.IsNullOrWhiteSpace(nomeConfiguracao) ? NomePadrao : nomeConfiguracao) + ".config");

        private static List<string> Linhas(string nomeConfiguracao)
        {
            var arquivo = Arquivo(nomeConfiguracao);
            return File.Exists(arquivo) ? File.ReadAllLines(arquivo).ToList() : new List<string>();
        }

        public static string Retornar(string chave) => Retornar(chave, NomePadrao);

        public static string Retornar(string chave, string nomeConfiguracao)
        {
            foreach (var linha in Linhas(nomeConfiguracao))
            {
                var posicao = linha.IndexOf('=');
                if (!linha.TrimStart().StartsWith("#") && posicao > 0 && linha.Substring(0, posicao).Trim() == chave)
                    return linha.Substring(posicao + 1).Trim();
            }
            return "";
        }

        public static T Retornar<T>(string chave)
        {
            var valor = Retornar(chave);
            if (string.IsNullOrWhiteSpace(valor))
                return default;
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, valor);
        }

        public static void Salvar(string chave, string valor, string nomeConfiguracao)
        {
            var linhas = Linhas(nomeConfiguracao);
            var indice = linhas.FindIndex(x => x.Contains("=") && x.Substring(0, x.IndexOf('=')).Trim() == chave);
            if (indice < 0)
                linhas.Add($"{chave}={valor}");
            else
                linhas[indice] = $"{chave}={valor}";
            File.WriteAllLines(Arquivo(nomeConfiguracao), linhas);
        }
    }
}
