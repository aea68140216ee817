/*
 * Builds an Oracle connection string that carries a full descriptor inline instead of naming an
 * alias, and returns an Oracle10 configurer that uses the Oracle client driver.
 */
using Dalririo.Ponto.Rep.BaseRepository.Configuracao;
using FluentNHibernate.Cfg.Db;
using NHibernate.Driver;
using System;
using System.Text;

namespace Dalririo.Ponto.Rep.BaseRepository.Contexts
{
    public class ConexaoOracle : ConexaoBase
    {
        public override Func<IPersistenceConfigurer> ConfigurarConexao(ConfiguracaoBanco configuracao)
        {
            // Address parts are collected first so the port can be left out: host h with port 1521
            // gives (HOST=h)(PORT=1521), while a blank port gives only (HOST=h).
            var address = new StringBuilder().Append("(HOST=").Append(configuracao.Endereco).Append(')');

            if (!string.IsNullOrWhiteSpace(configuracao.Porta))
            {
                address.Append("(PORT=").Append(configuracao.Porta).Append(')');
            }

            var conexao = new StringBuilder().Append
                ("Data Source=")
                .Append("(DESCRIPTION=")
                    .Append("(ADDRESS_LIST=")
                        .Append("(ADDRESS=")
                            .Append("(PROTOCOL=TCP)").Append(address).Append(')')
                        .Append(')')
                    .Append("(CONNECT_DATA=")
                        .Append("(SERVER=DEDICATED)")
                        .Append("(SERVICE_NAME=").Append(configuracao.NomeBanco).Append(')')
                    .Append(')')
                .Append(')')
                .Append(';').Append("User Id=").Append(configuracao.Usuario)
                .Append(';').Append("Password=").Append(configuracao.Senha)
                .Append(';');

            return () => OracleClientConfiguration.Oracle10
                .ConnectionString(conexao.ToString())
                .Driver<OracleClientDriver>();
        }
    }
}
