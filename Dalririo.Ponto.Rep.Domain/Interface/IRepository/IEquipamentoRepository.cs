/*
 * Reads registered clocks, either by code or by manufacture number, and updates a clock's stored
 * NSR.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System.Collections.Generic;

namespace Dalririo.Ponto.Rep.Domain.Interface.IRepository
{
    public interface IEquipamentoRepository : IBaseRepository<Equipamento>
    {
        IList<Equipamento> RetornarTodos();
        Equipamento RetornarPorId(int id);
        Equipamento RetornarPorNumeroFabricacao(string numeroFabricacao);
        void AtualizarNSR(int coletorId, int nsr);
    }
}
