/*
 * Supplies the mapping step that ConexaoBase passes to the Mappings call of its fluent
 * configuration.
 */
using FluentNHibernate.Cfg;
using System;

namespace Dalririo.Ponto.Rep.BaseRepository.Configuracao
{
    public abstract class ConfiguracaoMapeamento
    {
        public abstract Action<MappingConfiguration> ConfigurarMapeamento();
    }
}
