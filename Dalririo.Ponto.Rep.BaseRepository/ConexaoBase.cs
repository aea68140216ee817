/*
 * Builds an NHibernate session factory, leaving the connection details to subclasses through
 * ConfigurarConexao. SessionFactory gets the configuration's values from RetornarConfiguracao,
 * adds the mappings and fixed properties, and can update the schema before building.
 */
using Dalririo.Ponto.Rep.BaseRepository.Configuracao;
using FluentNHibernate.Cfg;
using FluentNHibernate.Cfg.Db;
using NHibernate;
using NHibernate.Tool.hbm2ddl;
using System;

namespace Dalririo.Ponto.Rep.BaseRepository
{
    public abstract class ConexaoBase
    {
        public abstract Func<IPersistenceConfigurer> ConfigurarConexao(ConfiguracaoBanco configuracao);

        public ISessionFactory SessionFactory(ConfiguracaoBanco configuracaoBanco, ConfiguracaoMapeamento mapeamento,bool updateTables = false)
        {
            var persistenceConfigurer = ConfigurarConexao(configuracaoBanco.RetornarConfiguracao());
            var fluentConfig = Fluently.Configure()
                .Database(persistenceConfigurer)
                .Mappings(mapeamento.ConfigurarMapeamento())
                .ExposeConfiguration(c =>
                {
                    // Turns off NHibernate's automatic quoting of reserved words.
                    c.Properties.Add("hbm2ddl.keywords", "none");
                    // Lazy collections and proxies are loaded in batches of up to 15.
                    c.Properties.Add("default_batch_fetch_size", "15");
                });

            if (updateTables)
                fluentConfig.ExposeConfiguration(cfg =>
                {
                    // Runs during BuildSessionFactory and applies schema changes to the database
                    // without echoing the script to the console.
                    new SchemaUpdate(cfg).Execute(false, true);
                });

            return fluentConfig.BuildSessionFactory();
        }
    }
}
