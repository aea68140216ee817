/*
 * Assembles a MySQL connection string from ConfiguracaoBanco and returns it wrapped in a standard
 * MySQL persistence configurer.
 */
using Dalririo.Ponto.Rep.BaseRepository.Configuracao;
using FluentNHibernate.Cfg.Db;
using System;
using System.Text;

namespace Dalririo.Ponto.Rep.BaseRepository.Contexts
{
    public class ConexaoMySql : ConexaoBase
    {
        public override Func<IPersistenceConfigurer> ConfigurarConexao(ConfiguracaoBanco configuracao)
        {
            var conexao = new StringBuilder();

            conexao.Append("Server=").Append(configuracao.Endereco).Append(';');

            // A blank or whitespace port is left out, so an Endereco of db with no port gives
            // Server=db;Database=...
            if (!string.IsNullOrWhiteSpace(configuracao.Porta))
            {
                conexao.Append("Port=").Append(configuracao.Porta).Append(';');
            }

            conexao.Append("Database=").Append(configuracao.NomeBanco).Append(';')
                .Append("Uid=").Append(configuracao.Usuario).Append(';')
                .Append("Pwd=").Append(configuracao.Senha).Append(';');

            // The string is built before the lambda is returned, so later changes to the
            // configuration object do not reach the configurer.
            return () => MySQLConfiguration
                .Standard.ConnectionString(conexao.ToString());
        }
    }
}
