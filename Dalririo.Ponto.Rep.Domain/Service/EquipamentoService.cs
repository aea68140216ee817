/*
 * Thin service that passes equipment lookups, either all items or one by integer id, straight to
 * the equipment repository.
 */
using System.Collections.Generic;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;

namespace Dalririo.Ponto.Rep.Domain.Service;

public class EquipamentoService : BaseService<Equipamento>
{
    /// <summary>
    /// Typed reference kept here because the base class holds its repository privately and only as
    /// the generic interface.
    /// </summary>
    private readonly IEquipamentoRepository _equipamentoRepositorio;

    public EquipamentoService(IEquipamentoRepository equipamentoRepositorio)
        : base(equipamentoRepositorio)
    {
        _equipamentoRepositorio = equipamentoRepositorio;
    }

    public IList<Equipamento> RetornarTodos()
    {
        return _equipamentoRepositorio.RetornarTodos();
    }

    public Equipamento RetornarPorId(int id)
    {
        return _equipamentoRepositorio.RetornarPorId(id);
    }
}
