/*
 * Database helpers for the tests. The static constructor writes wpe_rep.config before any member
 * is used, and every SQL helper opens its own connection through Comando. Port and database name
 * come from REP_DB_PORTA and REP_DB_NOME, falling back to 3306 and dalririo_rep when unset or
 * empty.
 */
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
        /// <summary>
        /// Limpar deletes from exactly these tables, so rows in a table left out of this list
        /// survive between tests.
        /// </summary>
        public static readonly string[] Tabelas = { "APO001", "APO106", "APO216", "APO900", "APO902", "APO905", "APO906", "APOREE", "APOREP", "EMP001", "EMP002", "FOL201", "FOL261" };

        /// <summary>
        /// Runs before the first use of any member, so the config file exists even for a test that
        /// never calls Configurar.
        /// </summary>
        static Banco()
        {
            Configurar();
        }

        /// <summary>
        /// Built from the same variables as the config file written by Configurar, so the tests and
        /// the code under test reach the same database; it is re-evaluated on every read.
        /// </summary>
        public static string Conexao => $"Server=127.0.0.1;Port={Variavel("REP_DB_PORTA", "3306")};Database={Variavel("REP_DB_NOME", "dalririo_rep")};Uid=rep;Pwd=rep;";

        /// <summary>
        /// The property pattern matches only a non-null string of at least one character, so an
        /// empty variable falls back to the default just like an unset one.
        /// </summary>
        private static string Variavel(string nome, string padrao) => Environment.GetEnvironmentVariable(nome) is { Length: > 0 } valor ? valor : padrao;

        /// <summary>
        /// Each call rewrites the file from scratch, dropping extras from earlier calls, then
        /// stores each "Key=Value" extra through Config.Salvar under wpe_rep.
        /// </summary>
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
                // Splits at the first '=', so "A=b=c" stores key A with value "b=c"; an extra
                // without '=' gives -1 and Substring throws.
                var posicao = extra.IndexOf('=');
                Config.Salvar(extra.Substring(0, posicao), extra.Substring(posicao + 1), "wpe_rep");
            }
        }

        /// <summary>
        /// The same path is written as ApoinrepArquivoLog in the config, beside the test binaries.
        /// </summary>
        public static string ArquivoApoinrep => Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "apoinrep.log");

        /// <summary>
        /// The table names are concatenated into the SQL, but they come only from Tabelas, never
        /// from a caller.
        /// </summary>
        public static void Limpar()
        {
            foreach (var tabela in Tabelas)
                Executar("DELETE FROM " + tabela);
        }

        /// <summary>
        /// Returns the number of affected rows.
        /// </summary>
        public static int Executar(string sql, params object[] valores) => Comando(sql, valores, c => c.ExecuteNonQuery());

        /// <summary>
        /// Returns the first column of the first row, or null when there is no row.
        /// </summary>
        public static object Valor(string sql, params object[] valores) => Comando(sql, valores, c => c.ExecuteScalar());

        /// <summary>
        /// Runs the SQL with the values as @p0, @p1...
        /// </summary>
        private static T Comando<T>(string sql, object[] valores, Func<MySqlCommand, T> execucao)
        {
            // A new connection for each command; the using declarations close it only after
            // execucao has run and its result is taken.
            using var conexao = new MySqlConnection(Conexao);
            conexao.Open();
            using var comando = new MySqlCommand(sql, conexao);
            // Values are bound by position, so valores[0] is @p0; for example, Relogio passes 13
            // values for @p0 to @p12.
            for (var i = 0; i < valores.Length; i++)
                comando.Parameters.AddWithValue("@p" + i, valores[i]);
            return execucao(comando);
        }
    
        /// <summary>
        /// A clock row in APO001.
        /// </summary>
        public static void Relogio(int codigo, string fabricante, string modelo, string ip, char tipoRep = 'C', long nsr = 0, char gravarLog = 'N', string senha = "1234", int empresa = 1, int porta = 0)
            => Executar("INSERT INTO APO001 (REL_COD_REL, REL_FAB_REL, REL_MOD_REL, REL_NUM_IP, REL_NUM_FAB_REP, REL_LOC_INS, REL_NUM_NSR, REL_COD_EMP_REP, REL_USUARIO_REL, REL_SENHA_REL, REL_TPO_REP, REL_SIT_LEITOR2, REL_NUM_PORTA) VALUES (@p0, @p1, @p2, @p3, @p4, @p5, @p6, @p7, @p8, @p9, @p10, @p11, @p12)",
                codigo, fabricante, modelo, ip, 1000 + codigo, "Portaria", nsr, empresa, "admin", senha, tipoRep.ToString(), gravarLog.ToString(), porta);

        /// <summary>
        /// Company 1 (CNPJ, responsible CPF) linked to the collectors given, version 17.02 in APO900.
        /// </summary>
        public static void Empresa(string coletores)
        {
            Executar("INSERT INTO APO900 (VER_DT_VERSAO, VER_NUM_VERSAO) VALUES (@p0, @p1)", 20240101, "17.02");
            Executar("INSERT INTO EMP001 (CGE_COD_EMPR, CGE_TIPO_INSCR, CGE_NUM_INSCR) VALUES (1, 1, @p0)", 12345678000199L);
            Executar("INSERT INTO EMP002 (CPE_COD_EMPR, CPE_CPF_REP) VALUES (1, @p0)", "123.456.789-09");
            // Uses the same inscription number as EMP001 with send status 0; coletores is stored
            // as the string given.
            Executar("INSERT INTO APOREE (ARE_COD_EMP, ARE_COL_VINC, ARE_RAZ_SOC, ARE_NUM_INSCR, ARE_STATUS_ENV) VALUES (1, @p0, @p1, @p2, 0)", coletores, "EMPRESA EXEMPLO LTDA", 12345678000199L);
        }

        /// <summary>
        /// An employee in FOL201 and, when coletores is given, its APOREP row for those collectors.
        /// </summary>
        public static void Funcionario(int matricula, string nome, long pis, long cpf, int admissao, int demissao = 0, string coletores = null, int dataEnviado = 0, char tipo = 'I', int empresa = 1)
        {
            // The establishment is fixed at 1, the same as the APOREP rows Vinculo writes;
            // demissao defaults to 0.
            Executar("INSERT INTO FOL201 (FUN_COD_EMP, FUN_COD_EST, FUN_COD_FUN, FUN_DT_ADM, FUN_DT_DEM, FUN_NUM_PIS, FUN_NUM_CPF) VALUES (@p0, 1, @p1, @p2, @p3, @p4, @p5)",
                empresa, matricula, admissao, demissao, pis, cpf);
            // Without coletores only FOL201 gets a row, so the employee has no collector link.
            if (coletores != null)
                Vinculo(matricula, nome, pis, coletores, dataEnviado, tipo, empresa);
        }

        /// <summary>
        /// The employee's APOREP row for a collector.
        /// </summary>
        public static void Vinculo(int matricula, string nome, long pis, string coletores, int dataEnviado = 0, char tipo = 'I', int empresa = 1)
            => Executar("INSERT INTO APOREP (ARF_COD_EMP, ARF_COD_EST, ARF_COD_FUN, ARF_NOME_FUN, ARF_PIS, ARF_COL_VINC, ARF_DT_ENV, ARF_TPO) VALUES (@p0, 1, @p1, @p2, @p3, @p4, @p5, @p6)",
                empresa, matricula, nome, pis, coletores, dataEnviado, tipo.ToString());
    }
}
