/*
 * Produces an NSR for a company and clock pair, returned together with a flag, and adds
 * company-clock records along with a flag.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System.Threading;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface IEstabelecimentoRepRepository
    {
        Task<(long, bool)> GerarNSR(long empresaId, long relogioId, CancellationToken cancellationToken = default);
        void Adicionar(EstabelecimentoRep estabelecimentoRep, bool temValor);
    }
}
