/*
 * Exposes the license record, read through the license repository, to callers that need the serial
 * number.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;

namespace Dalririo.Ponto.Rep.Domain.Service;

public class LicencaService
{
    private ILicencaRepository _licencaRepository;

    public LicencaService(ILicencaRepository licencaRepository)
    {
        _licencaRepository = licencaRepository;
    }

    public Licenca RetornarNumeroSerie()
    {
        return _licencaRepository.RetornarNumeroSerie();
    }
}
