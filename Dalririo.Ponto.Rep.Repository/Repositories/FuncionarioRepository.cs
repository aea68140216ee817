/*
 * Reads and updates, through NHibernate, the employee records linked to time clocks.
 * RetornarFuncionariosParaEnvio selects the clock rows for one device and projects them into
 * FuncionarioSetter objects. It then copies birth, admission and leaving dates onto them from the
 * employee table and returns those linked to that device. SalvarFuncionariosEnviados later writes
 * the sent date back onto the matching clock rows. Each query opens its own session and hands back
 * its result as an already completed Task, and dates are yyyyMMdd decimals where zero means no
 * date.
 */
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Infra;
using Dalririo.Ponto.Rep.Repository.Entities;
using Dalririo.Ponto.Rep.Repository.Helpers;
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading.Tasks;
using NHibernate.Criterion;
using NHibernate.Transform;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public sealed class FuncionarioRepository : BaseRepository<Domain.Entities.Funcionario>, IFuncionarioRepository
    {
        // Padrão Singleton
        private static readonly Lazy<FuncionarioRepository> _lazy = new Lazy<FuncionarioRepository>(() => new FuncionarioRepository());

        /// <summary>
        /// Lazy builds the instance on first access, and its default thread-safety mode lets only
        /// one thread run the factory.
        /// </summary>
        public static FuncionarioRepository Instancia => _lazy.Value;

        // Padrão Singleton
        private static readonly Lazy<EquipamentoRepository> _lazyEquipamento = new Lazy<EquipamentoRepository>(() => new EquipamentoRepository());

        /// <summary>
        /// A separate, lazily created equipment repository; RetornarFuncionariosParaEnvio uses it
        /// to load the device by id.
        /// </summary>
        public static EquipamentoRepository InstanciaEquipamento => _lazyEquipamento.Value;

        /// <summary>
        /// The private constructor means the instance behind Instancia is the only one.
        /// </summary>
        private FuncionarioRepository() { }

        /// <summary>
        /// Only employees flagged Enviado are written back. Each one's clock row for this collector
        /// gets its DataEnviado from the domain object, and the same session holds all the updates.
        /// </summary>
        public async Task SalvarFuncionariosEnviados(List<Domain.Entities.Funcionario> funcionarios, long coletorId)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                foreach (var funcionario in funcionarios)
                {
                    if (funcionario.Enviado)
                    {
                        try
                        {
                            // SingleOrDefault throws if more than one clock row matches. That
                            // exception, like any other for this employee, is logged below and the
                            // loop moves on to the next one.
                            var funcionarioRelogio = await RetornarFuncionarioRelogio(funcionario, coletorId);
                            // A null result means the employee has no clock row for this
                            // collector, so nothing is saved.
                            if (funcionarioRelogio != null)
                            {
                                funcionarioRelogio.DataEnviado = funcionario.DataEnviado;
                                session.SaveOrUpdate(funcionarioRelogio);
                            }
                        }
                        catch (Exception ex)
                        {
                            LogEventos.GravarLog(ex, "Ocorreu um erro ao salvar o status de envio do funcionário ",
                            funcionario.Nome, ", Emp: ", funcionario.Empresa, ", Est: ", funcionario.Filial, ", Mat: ",
                            funcionario.Matricula);
                        }
                    }
                }

                // With an empty list nothing was queued, so no transaction is opened.
                if (funcionarios.Count == 0)
                    return;

                // The SaveOrUpdate calls above are pushed to the database when NHibernate flushes
                // the session on this commit.
                using (var trans = session.BeginTransaction())
                {
                    trans.Commit();
                }
            }
        }

        /// <summary>
        /// Merges two lookups with the same number array, first against PIS and then against CPF.
        /// For CPF hits the CPF is stored in the Pis property. A row whose PIS and CPF are both in
        /// the array is added twice, and PIS results come before CPF results.
        /// </summary>
        public async Task<IList<Domain.Entities.Funcionario>> RetornarTodos(long[] pis)
        {

            var funcionarios = new List<Domain.Entities.Funcionario>();

            foreach (var f in await RetornarTodosFuncionarios(pis))
            {
                // A zero DataDemissao becomes null. Other values are parsed as exactly eight
                // yyyyMMdd digits, and ParseExact throws on anything else.
                funcionarios.Add(new Domain.Entities.Funcionario
                {
                    Pis = (long)f.Pis,
                    Empresa = (long)f.Empresa,
                    Matricula = (long)f.Matricula,
                    Filial = (long)f.Estabelecimento,
                    DataAdmissao = DateTime.ParseExact(f.DataAdmissao.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture),
                    DataDemissao = f.DataDemissao != decimal.Zero ? DateTime.ParseExact(f.DataDemissao.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture) : (DateTime?)null
                });
            }

            foreach (var f in await RetornarTodosFuncionariosPorCpf(pis))
            {
                funcionarios.Add(new Domain.Entities.Funcionario
                {
                    Pis = (long)f.Cpf,
                    Empresa = (long)f.Empresa,
                    Matricula = (long)f.Matricula,
                    Filial = (long)f.Estabelecimento,
                    DataAdmissao = DateTime.ParseExact(f.DataAdmissao.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture),
                    DataDemissao = f.DataDemissao != decimal.Zero ? DateTime.ParseExact(f.DataDemissao.ToString(), "yyyyMMdd", CultureInfo.InvariantCulture) : (DateTime?)null
                });
            }

            return funcionarios;
        }

        /// <summary>
        /// Keeps only the setters whose Coletores include this device code. The Cast works because
        /// each element is a FuncionarioSetter used as a domain Funcionario.
        /// </summary>
        private List<Domain.Entities.Funcionario> RetornarFuncionariosPorColetor(long coletorId,
            IEnumerable<FuncionarioSetter> funcionariosRep)
        {
            return funcionariosRep.Where(f => f.Coletores.Contains(coletorId)).Cast<Domain.Entities.Funcionario>().ToList();
        }

        /// <summary>
        /// The query runs synchronously and is listed before the session is disposed. Rows come
        /// ordered by Situacao ascending, then by DataDemissao descending.
        /// </summary>
        private Task<IList<Funcionario>> RetornarTodosFuncionarios(long[] pis)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                var funcionarios = session.QueryOver<Funcionario>()
                    .WhereRestrictionOn(s => s.Pis).IsIn(pis)
                    .OrderBy(s => s.Situacao).Asc.OrderBy(s => s.DataDemissao).Desc.List();
                return Task.FromResult(funcionarios);
            }
        }

        /// <summary>
        /// Same query as RetornarTodosFuncionarios, but the numbers are matched against the Cpf
        /// column.
        /// </summary>
        private Task<IList<Funcionario>> RetornarTodosFuncionariosPorCpf(long[] pis)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                var funcionarios = session.QueryOver<Funcionario>()
                    .WhereRestrictionOn(s => s.Cpf).IsIn(pis)
                    .OrderBy(s => s.Situacao).Asc.OrderBy(s => s.DataDemissao).Desc.List();
                return Task.FromResult(funcionarios);
            }
        }

        private System.Threading.Tasks.Task<FuncionarioRelogio> RetornarFuncionarioRelogio(Domain.Entities.Funcionario funcionario, long coletorId)
        {
            // The collector id is padded to at least two digits, so 5 becomes "05" and 123 stays
            // "123". It must equal one of the codes in the Coletores column, such as "01;05;".
            var coletor = coletorId.ToString("00");

            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                // Company, branch, registration and type are filtered in SQL. The Coletores split
                // on ';' happens in memory on the listed rows, so "5" does not match the "05"
                // code.
                return Task.FromResult(session.QueryOver<FuncionarioRelogio>()
                    .Where(f => f.Empresa == (decimal)funcionario.Empresa)
                    .And(f => f.Estabelecimento == (decimal)funcionario.Filial)
                    .And(f => f.Matricula == (decimal)funcionario.Matricula)
                    .And(f => f.Tipo == funcionario.Tipo)
                    .List()
                    .SingleOrDefault(f => f.Coletores.Split(';').Contains(coletor)));
            }
        }

        /// <summary>
        /// The device is loaded first because its code and its maker and model decide which clock
        /// rows qualify. After the projection, a second query reads the employees' dates and copies
        /// them onto the setters.
        /// </summary>
        public async Task<List<Domain.Entities.Funcionario>> RetornarFuncionariosParaEnvio(long coletorId)
        {
            // The collector id is narrowed to int for the lookup, while the filters below use the
            // device's Codigo, not this id.
            var equipamento = InstanciaEquipamento.RetornarPorId((int)coletorId);
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                FuncionarioRelogio funcionarioRelogio = null;
                FuncionarioSetter funcionario = null;

                IList<FuncionarioSetter> listFuncionarios = new List<FuncionarioSetter>();

                // Clock rows are chosen by a case-insensitive substring match of the device code
                // inside Coletores. The EXISTS subquery keeps only employees whose leaving date is
                // 0 (still employed) or today's date or later as yyyyMMdd digits. So someone
                // leaving today is still sent.
                var consultaFuncionarios
                    = session.QueryOver<FuncionarioRelogio>(() => funcionarioRelogio)
                        .WhereRestrictionOn(f => f.Coletores).IsInsensitiveLike(equipamento.Codigo.ToString(), MatchMode.Anywhere).WithSubquery
                .WhereExists(QueryOver.Of<Funcionario>().Where(f => f.Empresa == funcionarioRelogio.Empresa && f.Estabelecimento == funcionarioRelogio.Estabelecimento && f.Matricula == funcionarioRelogio.Matricula).
                    Where(f => f.DataDemissao >= decimal.Parse(DateTime.Now.ToString("yyyyMMdd")) || f.DataDemissao == 0)
                    .Select(f => f.Pis))
                    .SelectList(list => list
                       .Select(f => f.Id).WithAlias(() => funcionario.Id)
                       .Select(f => f.Empresa).WithAlias(() => funcionario._empresa)
                       .Select(f => f.Estabelecimento).WithAlias(() => funcionario._filial)
                       .Select(f => f.Cracha).WithAlias(() => funcionario._cracha)
                       .Select(f => f.Matricula).WithAlias(() => funcionario._matricula)
                       .Select(f => f.Nome).WithAlias(() => funcionario.Nome)
                       .Select(f => f.Pis).WithAlias(() => funcionario._pis)
                       .Select(f => f.Senha).WithAlias(() => funcionario._senha)
                       .Select(f => f._dataEnviado).WithAlias(() => funcionario._dataEnviado)
                       .Select(f => f.Coletores).WithAlias(() => funcionario._coletores)
                       .Select(f => f.Tipo).WithAlias(() => funcionario.Tipo));
                // Maker and model are compared in lower case, so differences in letter case do not
                // change the choice of branch.
                var fabricante = equipamento.Fabricante.ToLower();

                // For the maker TopData with a model name containing "bio", every row passes
                // (_dataEnviado >= 0), so all employees are resent. For every other device, only
                // rows never sent (_dataEnviado == 0) are kept.
                if (fabricante == FabricanteRelogio.TopData.ToString().ToLower() && equipamento.Modelo.ToLower().Contains("bio"))
                {
                    consultaFuncionarios = consultaFuncionarios
                        .Where(f => f._dataEnviado >= 0);
                }
                else
                {
                    consultaFuncionarios = consultaFuncionarios
                        .Where(f => f._dataEnviado == 0);
                }
                // AliasToBean fills each FuncionarioSetter member named by a WithAlias above, so
                // every alias must match a member of that type.
                listFuncionarios = consultaFuncionarios.TransformUsing(Transformers.AliasToBean<FuncionarioSetter>()).List<FuncionarioSetter>();

                var criterio = session.QueryOver<Funcionario>();

                // Builds one OR of per-company clauses. For example, setters for company 1, branch
                // 2, registrations 10 and 11, and branch 3, registration 5 give: Empresa = 1 AND
                // ((Estabelecimento = 2 AND Matricula IN (10, 11)) OR (Estabelecimento = 3 AND
                // Matricula IN (5))).
                var empresas = Restrictions.Disjunction();

                foreach (var empresa in listFuncionarios.GroupBy(f => f.Empresa))
                {
                    //Para cada empresa encontrada será montado dentro da principal um OU e dentro dele as matrículas de cada filial
                    var ou = Restrictions.Disjunction();
                    foreach (var filial in empresa.GroupBy(f => f.Filial))
                    {
                        ou.Add(Restrictions.And(Restrictions.Eq(Projections.Property<Funcionario>(f => f.Estabelecimento), (decimal)filial.Key),
                            Restrictions.On<Funcionario>(f => f.Matricula).IsIn(filial.Select(f => f._matricula).ToArray())));
                    }
                    empresas.Add(Restrictions.And(Restrictions.Eq(Projections.Property<Funcionario>(f => f.Empresa), (decimal)empresa.Key), ou));
                }

                // A single query loads the employee records for every setter instead of one query
                // per setter.
                var funcionariosCadastro = criterio.Where(empresas).List();

                // Each employee record goes to the first setter with the same company, branch and
                // registration. Because of the break, a later setter with the same keys keeps its
                // dates unset.
                foreach (var f in funcionariosCadastro)
                {
                    foreach (var funcionarioEnvio in listFuncionarios)
                    {
                        if (f.Empresa == funcionarioEnvio.Empresa && f.Estabelecimento == funcionarioEnvio.Filial && f.Matricula == funcionarioEnvio.Matricula)
                        {
                            funcionarioEnvio._dataNascimento = f.DataNascimento;
                            funcionarioEnvio._dataAdmissao = f.DataAdmissao;
                            funcionarioEnvio._dataDemissao = f.DataDemissao;
                            break;
                        }
                    }
                }
                // This final filter narrows the case-insensitive LIKE. The LIKE also matches codes
                // that only contain the digits, as code 1 inside "11".
                return await Task.FromResult(RetornarFuncionariosPorColetor(equipamento.Codigo, listFuncionarios));
            }
        }

        /// <summary>
        /// DataAdmissao is read with .Value, so a zero or null admission throws
        /// InvalidOperationException; a zero leaving or birth date becomes null.
        /// </summary>
        private static Domain.Entities.Funcionario MapToDomain(Funcionario f) =>
             new Domain.Entities.Funcionario
             {
                 Empresa = (long)f.Empresa,
                 Filial = (long)f.Estabelecimento,
                 Matricula = (long)f.Matricula,
                 Cpf = (long)f.Cpf,
                 Pis = (long)f.Pis,
                 DataAdmissao = DecimalToDate(f.DataAdmissao).Value,
                 DataDemissao = DecimalToDate(f.DataDemissao),
                 DataNascimento = DecimalToDate(f.DataNascimento)
             };

        /// <summary>
        /// Null and zero both mean no date and return null.
        /// </summary>
        private static DateTime? DecimalToDate(decimal? valor)
        {
            if (!valor.HasValue || valor.Value == decimal.Zero)
                return null;
            // Padding to eight digits lets the value split 4/2/2 into year, month and day. A short
            // value such as 1231 becomes "00001231", year 0, and the DateTime constructor throws
            // ArgumentOutOfRangeException.
            var valorString = valor.Value.ToString("00000000");
            return new DateTime(int.Parse(valorString.Substring(0, 4)), int.Parse(valorString.Substring(4, 2)), int.Parse(valorString.Substring(6, 2)));
        }
    }

}
