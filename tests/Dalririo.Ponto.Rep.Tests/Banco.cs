using System;
using System.IO;
using Dalririo.Ponto.Rep.Infra;
using MySql.Data.MySqlClient;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// Test database (prepared by .ci/run): writes the settings file beside the tests, empties
    /// every table and runs parameterised SQL for the rows a test needs.
    /// </summary>
    public static class Banco
    {
        public static readonly string[] Tabelas = { "APO001", "APO106", "APO216", "APO900", "APO902", "APO905", "APO906", "APOREE", "APOREP", "EMP001", "EMP002", "FOL201", "FOL261" };

        static Banco()
        {
            Configurar();
        }

        public static string Conexao => $"Server=127.0.0.1;Port={Variavel("REP_DB_PORTA", "3306")};Database={Variavel("REP_DB_NOME", "dalririo_rep")};Uid=rep;Pwd=rep;";

        private static string Variavel(string nome, string padrao) => Environment.GetEnvironmentVariable(nome) is { Length: > 0 } valor ? valor : padrao;

        public static void Configurar(params string[] extras)
        {
            File.WriteAllLines(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "wpe_rep.config"), new[]
            {
                "BancoNome=" + Variavel("REP_DB_NOME", "dalririo_rep"), "BancoEndereco=127.0.0.1", "BancoUsuario=rep", "BancoSenha=rep",
                "BancoPorta=" + Variavel("REP_DB_PORTA", "3306"),
                "ApoinrepCaminho=/tmp", "ApoinrepLog=S", "ApoinrepArquivoLog=" + ArquivoApoinrep
            });
            foreach (var extra in extras)
            {
                var posicao = extra.IndexOf('=');
                Config.Salvar(extra.Substring(0, posicao), extra.Substring(posicao + 1), "wpe_rep");
            }
        }

        public static string ArquivoApoinrep => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "apoinrep.log");

        public static void Limpar()
        {
            foreach (var tabela in Tabelas)
                Executar("DELETE FROM " + tabela);
        }

        public static int Executar(string sql, params object[] valores)
        {
            using var conexao = new MySqlConnection(Conexao);
            conexao.Open();
            using var comando = new MySqlCommand(sql, conexao);
            for (var i = 0; i < valores.Length; i++)
                comando.Parameters.AddWithValue("@p" + i, valores[i]);
            return comando.ExecuteNonQuery();
        }

        public static object Valor(string sql, params object[] valores)
        {
            using var conexao = new MySqlConnection(Conexao);
            conexao.Open();
            using var comando = new MySqlCommand(sql, conexao);
            for (var i = 0; i < valores.Length; i++)
                comando.Parameters.AddWithValue("@p" + i, valores[i]);
            return comando.ExecuteScalar();
        }
    }
}
