/*
 * Maps Licenca to the table named by its NomeTabela constant, storing one registration number per
 * license row.
 */
using Dalririo.Ponto.Rep.Repository.Entities;

namespace Dalririo.Ponto.Rep.Repository.Mappings
{
    public class LicencaMap : BaseMap<Licenca>
    {
        public LicencaMap() : base(Licenca.NomeTabela)
        {
            // The serial number is the key.
            Id(a => a.NumeroSerie, "PER_NUM_SER");
            Map(a => a.NumeroInscricao, "PER_CNPJ");
        }
    }
}
