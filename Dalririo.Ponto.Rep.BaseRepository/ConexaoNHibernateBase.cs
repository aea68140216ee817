/*
 * Caches one session factory and rebuilds it when the database type reported by the subclass
 * changes, when the last build produced null, or when a connection test forces a fresh build.
 */
using Dalririo.Ponto.Rep.BaseRepository.Configuracao;
using NHibernate;
using System;
using Dalririo.Ponto.Rep.Infra;

namespace Dalririo.Ponto.Rep.BaseRepository
{
    public abstract class ConexaoNHibernateBase
    {
        private string _tipoBanco;
        private Lazy<ISessionFactory> _sessionFactory;

        protected abstract string GetDatabaseType();

        protected abstract ConexaoBase GetDatabaseConnection(string tipoBanco);

        protected abstract ConfiguracaoBanco GetDatabaseConfig();

        protected abstract ConfiguracaoMapeamento GetMappingConfig();

        public ISessionFactory GetSession(bool testeConexao = false)
        {
            if (testeConexao)
            {
                _sessionFactory = null;
            }

            var tipoBanco = GetDatabaseType();

            // Reading Value here runs any pending build, so a factory whose creation failed and
            // returned null is retried on the next call instead of staying cached.
            if (tipoBanco != _tipoBanco || _sessionFactory?.Value == null)
            {
                _tipoBanco = tipoBanco;
                _sessionFactory = new Lazy<ISessionFactory>(SessionFactory);
            }

            return _sessionFactory.Value;
        }

        private ISessionFactory SessionFactory()
        {
            try
            {
                var conexaoBase = GetDatabaseConnection(_tipoBanco);


                return conexaoBase.SessionFactory(GetDatabaseConfig(), GetMappingConfig());
            }
            catch (Exception ex)
            {
                // Errors are logged and swallowed, so callers receive null rather than an
                // exception.
                LogEventos.GravarLog(ex, "Ocorreu um erro ao criar a sessão do banco");
            }

            return null;
        }



    }
}
