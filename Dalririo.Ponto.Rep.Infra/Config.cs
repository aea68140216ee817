/*
 * Reads and writes key=value settings in a text file beside the executable, with one file for each
 * configuration name. Retornar and Salvar both load the whole file through Linhas and find the
 * key's line through Indice, so lookup and update agree on which line a key owns. Salvar then
 * rewrites the whole file. The generic Retornar reads only the default file and converts the text
 * with the type's TypeDescriptor converter in the invariant culture.
 */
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

        /// <summary>
        /// A null or blank name falls back to NomePadrao, so Arquivo("") gives wpe_rep.config in
        /// the base directory.
        /// </summary>
        private static string Arquivo(string nomeConfiguracao) =>
            Path.Combine(AppDomain.CurrentDomain.BaseDirectory, (string.IsNullOrWhiteSpace(nomeConfiguracao) ? NomePadrao : nomeConfiguracao) + ".config");

        private static List<string> Linhas(string nomeConfiguracao)
        {
            var arquivo = Arquivo(nomeConfiguracao);
            return File.Exists(arquivo) ? File.ReadAllLines(arquivo).ToList() : new List<string>();
        }

        public static string Retornar(string chave) => Retornar(chave, NomePadrao);

        /// <summary>
        /// Index of the line that sets the key (comment lines start with #), or -1.
        /// </summary>
        private static int Indice(List<string> linhas, string chave)
            => linhas.FindIndex(linha => !linha.TrimStart().StartsWith("#") && linha.IndexOf('=') > 0 && linha.Substring(0, linha.IndexOf('=')).Trim() == chave);

        public static string Retornar(string chave, string nomeConfiguracao)
        {
            var linhas = Linhas(nomeConfiguracao);
            var indice = Indice(linhas, chave);
            // Only the first '=' splits the line, so a value may itself contain '='. For example,
            // "a = x=y " gives "x=y". A key with an empty value also reads as "".
            return indice < 0 ? "" : linhas[indice].Substring(linhas[indice].IndexOf('=') + 1).Trim();
        }

        public static T Retornar<T>(string chave)
        {
            var valor = Retornar(chave);
            // A missing or blank value gives default(T), such as 0 for int, instead of an
            // exception. A value that is present but does not convert makes the converter throw.
            if (string.IsNullOrWhiteSpace(valor))
                return default;
            return (T)TypeDescriptor.GetConverter(typeof(T)).ConvertFromString(null, CultureInfo.InvariantCulture, valor);
        }

        public static void Salvar(string chave, string valor, string nomeConfiguracao)
        {
            var linhas = Linhas(nomeConfiguracao);
            var indice = Indice(linhas, chave);
            // A new key is appended at the end, and an existing one is rewritten in place, so
            // comments and other lines keep their order. When a key appears more than once, only
            // its first line is updated.
            if (indice < 0)
                linhas.Add($"{chave}={valor}");
            else
                linhas[indice] = $"{chave}={valor}";
            File.WriteAllLines(Arquivo(nomeConfiguracao), linhas);
        }
    }
}
