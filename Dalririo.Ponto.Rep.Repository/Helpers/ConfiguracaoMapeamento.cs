/*
 * Registers every Fluent NHibernate class map found in the assembly holding ConexaoNHibernate, so
 * each map under Mappings is picked up without being listed here.
 */
using System;

using Dalririo.Ponto.Rep.BaseRepository.Configuracao;

using FluentNHibernate.Cfg;

using Configuracao = Dalririo.Ponto.Rep.BaseRepository.Configuracao;

namespace Dalririo.Ponto.Rep.Repository.Helpers
{
    public class ConfiguracaoMapeamento : Configuracao.ConfiguracaoMapeamento
    {
        public override Action<MappingConfiguration> ConfigurarMapeamento()
        {
            return m => m.FluentMappings.AddFromAssemblyOf<ConexaoNHibernate>();
        }
    }
}
