/*
 * Builds ConfiguracaoConexao objects from clock configuration rows read through NHibernate,
 * pairing each clock with its company row to pass along the responsible CPF. RetornarTodos loads
 * eligible clocks in bulk, and the filtered RetornarConfiguracoes narrows that list in memory. The
 * parameterless RetornarConfiguracoes walks clocks one at a time by ascending Codigo through
 * RetornarProximo, marks each as waiting and writes its Nsr back through Salvar. Every method
 * opens and disposes its own session.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Entities;
using Dalririo.Ponto.Rep.Repository.Helpers;
using Dalririo.Ponto.Rep.Infra;
using NHibernate;
using NHibernate.Criterion;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Linq.Expressions;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public class ConfiguracaoConexaoRepository : BaseRepository<ConfiguracaoConexao>, IConfiguracaoConexaoRepository
    {
        /// <summary>
        /// Model names accepted by RetornarProximo; RetornarTodos spells out its own model list,
        /// which leaves out FingerPrint.
        /// </summary>
        private static readonly string[] modelosHabilitados = new[] { ControlId.Iclock260.ToString(), Topdata.Henry.ToString(), Topdata.FingerPrint.ToString() };

        public async Task<List<ConfiguracaoConexao>> RetornarConfiguracoes(
            string fabricante = "",
            string modelo = "",
            bool retornarSemIp = false)
        {
            var listConfigs = new List<ConfiguracaoConexao>();
            // The flags are taken before lowercasing, so a blank or whitespace-only filter turns
            // that check off entirely.
            bool contemFabricante = !string.IsNullOrWhiteSpace(fabricante);
            bool contemModelo = !string.IsNullOrWhiteSpace(modelo);
            modelo = modelo.ToLower();
            fabricante = fabricante.ToLower();
            var allConfig = await RetornarTodos();
            foreach (var c in allConfig)
            {
                // Matching is a case-insensitive substring test: a filter of "ab" keeps a
                // Fabricante of "XAbY" and drops an empty one.
                if(contemFabricante && (string.IsNullOrWhiteSpace(c.Relogio.Fabricante) || !c.Relogio.Fabricante.ToLower().Contains(fabricante)))
                    continue;
                if (contemModelo && (string.IsNullOrWhiteSpace(c.Relogio.Modelo) || !c.Relogio.Modelo.ToLower().Contains(modelo)))
                    continue;
                // Clocks with no Ip are dropped unless the caller asks for them, regardless of the
                // other filters.
                if (string.IsNullOrWhiteSpace(c.Conexao.Ip) && !retornarSemIp)
                    continue;
                listConfigs.Add(c);
            }
            return listConfigs;
        }

        public async Task<IList<ConfiguracaoConexao>> RetornarTodos()
        {
            var listConfigs = new List<ConfiguracaoConexao>();
            using (ISession session = ConexaoNHibernate.OpenSession(false))
            {
                // Eligible clocks are those with TipoRep 'C' or one of the two named models; no Ip
                // filter is applied here.
                var relogio = session.QueryOver<ConfiguracaoRelogio>()
                    .Where(c => c.TipoRep == 'C'
                        || c.Modelo == ControlId.Iclock260.ToString()
                        || c.Modelo == Topdata.Henry.ToString())
                    .List();
                // Gathering the company keys lets all company rows come back in one IN query
                // instead of one query per clock.
                decimal[] empresas = relogio.Select(r => r.Empresa).ToArray();
                var configEmpresa = session.QueryOver<ConfiguracaoEmpresa>()
                    .WhereRestrictionOn(c => c.Empresa)
                    .IsIn(empresas)
                    .List();


                foreach (var rel in relogio)
                {
                    // When a clock's company has no row, the CPF passed on is null.
                    listConfigs.Add(rel.RetornarConfiguracaoConexao(
                        configEmpresa.FirstOrDefault(c => c.Empresa == rel.Empresa)?.CpfResponsavel));
                }
            }
            // The queries run synchronously; the list is only wrapped in a completed task.
            return await Task.FromResult(listConfigs);
        }

        public async Task<ConfiguracaoConexao> Salvar(ConfiguracaoConexao entidade)
        {
            // Only Nsr is copied onto the freshly loaded clock row, so other changes on entidade
            // are not persisted.
            var relogio = await RetornarConfiguracaoRelogio(entidade.Codigo);
            relogio.Nsr = entidade.Nsr;
            try
            {
                using (ISession session = ConexaoNHibernate.OpenSession(false))
                using (var transacao = session.BeginTransaction())
                {
                    session.SaveOrUpdate(relogio);
                    transacao.Commit();
                }
            }
            catch (Exception ex)
            {
                // A failed save is logged and swallowed; the caller still gets entidade back.
                LogEventos.GravarLog(ex, "Ocorreu um erro ao salvar ", typeof(ConfiguracaoRelogio).Name);
            }
            return await Task.FromResult(entidade);
        }

        public async Task<ConfiguracaoConexao> RetornarProximo(long idAnterior)
        {
            using (ISession session = ConexaoNHibernate.OpenSession(false))
            {
                // Picks the clock with the smallest Codigo above idAnterior that has a non-empty
                // Ip and either TipoRep 'C' or a model from modelosHabilitados.
                var conf = session.QueryOver<ConfiguracaoRelogio>()
                    .Where(Restrictions.Disjunction().
                    Add<ConfiguracaoRelogio>(c => c.TipoRep == 'C')
                    .Add(Restrictions.On<ConfiguracaoRelogio>(c => c.Modelo).IsIn(modelosHabilitados)))
                    .Where(c => c.Ip != "" && c.Codigo > idAnterior)
                    .OrderBy(c => c.Codigo).Asc
                    .Take(1).SingleOrDefault();
                // A null result tells RetornarConfiguracoes that the walk has reached the end.
                if (conf == null)
                    return null;
                var emp = await RetornarConfiguracaoEmpresa((long)conf.Empresa);
                return await Task.FromResult(conf.RetornarConfiguracaoConexao(
                    emp?.CpfResponsavel));
            }
        }

        /// <summary>
        /// Lazily yields one configuration per iteration, blocking on each async call; starting the
        /// cursor at 0 means only clocks with Codigo above 0 are visited.
        /// </summary>
        public IEnumerable<ConfiguracaoConexao> RetornarConfiguracoes()
        {
            long idAnterior = 0;
                ConfiguracaoConexao conf;
                while ((conf = RetornarProximo(idAnterior).Result) != null)
                {
                    // Codigo becomes the cursor for the next lookup; each returned Codigo is the
                    // lowest one above the previous value, so the walk goes forward.
                    idAnterior = conf.Codigo;
                    // The Aguardando status lives only on the yielded object, since Salvar writes
                    // back just the Nsr.
                    conf.Status.StatusColetorRep = StatusColetorRep.Aguardando;
                    yield return Salvar(conf).Result;
                }
        }

        private async Task<ConfiguracaoRelogio> RetornarConfiguracaoRelogio(long codigo)
        {
            using (ISession session = ConexaoNHibernate.OpenSession(false))
            {
                var relogio = session.QueryOver<ConfiguracaoRelogio>().Where(s => s.Codigo == codigo).Take(1).SingleOrDefault();
                return await Task.FromResult(relogio);
            }
        }

        private async Task<ConfiguracaoEmpresa> RetornarConfiguracaoEmpresa(long empresa)
        {
            using (ISession session = ConexaoNHibernate.OpenSession(false))
            {
                var configEmpresa = session.QueryOver<ConfiguracaoEmpresa>().Where(c => c.Empresa == empresa)
                    .Take(1).SingleOrDefault();
                return await Task.FromResult(configEmpresa);
            }
        }
    }
}
