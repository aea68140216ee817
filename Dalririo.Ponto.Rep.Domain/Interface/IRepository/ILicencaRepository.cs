/*
 * Returns the licence record that holds the serial and registration numbers.
 */
using Dalririo.Ponto.Rep.Domain.Entities;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface ILicencaRepository
    {
        Licenca RetornarNumeroSerie();
    }
}
