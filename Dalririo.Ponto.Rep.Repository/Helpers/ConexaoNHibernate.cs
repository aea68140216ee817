/*
 * A single process-wide source of NHibernate sessions. A lazily built singleton gives the base
 * class this assembly's mappings, the database settings and a connection type picked from
 * configuration. OpenSession then hands out new sessions from it.
 */
using System;
using System.Threading.Tasks;

using Dalririo.Ponto.Rep.BaseRepository;
using Dalririo.Ponto.Rep.BaseRepository.Configuracao;
using Dalririo.Ponto.Rep.Infra;

using NHibernate;

namespace Dalririo.Ponto.Rep.Repository.Helpers
{
    public sealed class ConexaoNHibernate : ConexaoNHibernateBase
    {
        #region Statics e Campos
        /// <summary>
        /// Lazy&lt;T&gt; in its default mode builds the instance only once, even when the first
        /// calls run at the same time.
        /// </summary>
        private static Lazy<ConexaoNHibernate> _conexao = new Lazy<ConexaoNHibernate>(() => new ConexaoNHibernate());
        #endregion

        #region Construtor
        private ConexaoNHibernate() { }
        #endregion

        #region Propriedades
        public static ISession OpenSession(bool testeConexao = false)
        {
            // Each call opens a new session, and the caller must dispose it, as the repositories
            // do with using.
            return _conexao.Value.GetSession(testeConexao).OpenSession();
        }
        #endregion
        protected override ConexaoBase GetDatabaseConnection(string tipoBanco)
        {
            // Matching ignores case, so values such as Oracle or SQLServer also match.
            switch (tipoBanco.ToLower())
            {
                case "oracle":
                    return new ConexaoOracle();
                case "sql server":
                case "sqlserver":
                    return new ConexaoSqlServer();
                // Any other value, mysql included, falls through to MySQL.
                default:
                    return new ConexaoMySql();
            }
        }

        protected override string GetDatabaseType()
        {
            // The returned value is what GetDatabaseConnection matches against.
            return Config.Retornar(AppConfig.RepConnectionString, "wpe_rep");
        }

        protected override BaseRepository.Configuracao.ConfiguracaoMapeamento GetMappingConfig()
        {
            return new ConfiguracaoMapeamento();
        }

        protected override BaseRepository.Configuracao.ConfiguracaoBanco GetDatabaseConfig()
        {
            return new ConfiguracaoBanco();
        }

        private static async Task<ISession> OpenSessionAsync()
        {
            return await Task.FromResult(OpenSession());
        }
    }
}
