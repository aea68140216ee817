/*
 * Reads the current version through the version repository. It forwards the testeConexao flag,
 * which defaults to false, unchanged, and adds no logic of its own.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Domain.Service
{
    public class VersaoService
    {
        private IVersaoRepository _repository;

        public VersaoService(IVersaoRepository repositorio)
        {
            this._repository = repositorio;
        }

        public async Task<Versao> RetornarVersaoAtual(bool testeConexao = false)
        {
            return await _repository.RetornarVersaoAtual(testeConexao);
        }
    }
}
