/*
 * Shared map base: it sets the table, reads the row before updating and updates only changed
 * columns.
 */
using FluentNHibernate.Mapping;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class BaseMap<T> : ClassMap<T> where T : class
    {
        public BaseMap(string nomeTabela)
        {
            Table(nomeTabela);
            SelectBeforeUpdate();
            DynamicUpdate();
        }
    }
}
