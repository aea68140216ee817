/*
 * Returns a SQL Server 2012 configurer whose connection string the FluentNHibernate builder
 * assembles from the database name, server address, user and password when the configurer is
 * created.
 */
using FluentNHibernate.Cfg.Db;
using Dalririo.Ponto.Rep.BaseRepository.Configuracao;
using System;

namespace Dalririo.Ponto.Rep.BaseRepository.Contexts
{
    public class ConexaoSqlServer : ConexaoBase
    {
        public override Func<IPersistenceConfigurer> ConfigurarConexao(ConfiguracaoBanco configuracao)
        {
            return () => MsSqlConfiguration
                .MsSql2012.ConnectionString
                    (c => c.Database(configuracao.NomeBanco)
                    .Server(configuracao.Endereco)
                    .Username(configuracao.Usuario)
                    .Password(configuracao.Senha));
        }
    }
}
