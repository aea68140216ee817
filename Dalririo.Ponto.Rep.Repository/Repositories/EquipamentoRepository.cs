/*
 * Maps time-clock equipment rows to domain Equipamento objects and updates their stored NSR
 * counter, with each method opening its own NHibernate session for one call. The three read
 * methods copy the same ten fields into a new domain object, so a field added to one mapping needs
 * adding to all three to keep them consistent. TipoRep is used in the RetornarTodos filter but is
 * never copied. AtualizarNSR writes straight to the table without loading any entity.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface.IRepository;
using Dalririo.Ponto.Rep.Repository.Entities;
using Dalririo.Ponto.Rep.Repository.Helpers;
using System.Collections.Generic;
using System.Linq;

namespace Dalririo.Ponto.Rep.Repository.Repositories
{
    public class EquipamentoRepository : BaseRepository<Domain.Entities.Equipamento>, IEquipamentoRepository
    {
        public void AtualizarNSR(int coletorId, int nsr)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                using (var tx = session.BeginTransaction())
                {
                    // This HQL bulk update runs as one statement inside the transaction and
                    // bypasses the session cache, so an Equipamento already loaded elsewhere keeps
                    // its old Nsr until it is read again. If no row has Codigo equal to coletorId,
                    // nothing changes and no error is raised.
                    session.CreateQuery(@"
                            update Equipamento e
                            set e.Nsr = :nsr
                            where e.Codigo = :coletorId
                        ")
                        .SetInt32("nsr", nsr)
                        .SetInt32("coletorId", coletorId)
                        .ExecuteUpdate();

                    // If the commit is not reached, disposing the transaction rolls the update
                    // back.
                    tx.Commit();
                }
            }
        }

        /// <summary>
        /// SingleOrDefault throws if more than one row matches; a missing row gives null.
        /// </summary>
        public Domain.Entities.Equipamento RetornarPorId(int id)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                // No Take is applied here, so every row with this Codigo reaches SingleOrDefault.
                var equipamento = session.QueryOver<Entities.Equipamento>()
                                         .Where(e => e.Codigo == id)
                                         .SingleOrDefault();
                if (equipamento == null)
                    return null;

                // A detached domain copy is built before the session closes, so callers never hold
                // the NHibernate entity.
                return new Domain.Entities.Equipamento
                {
                    Codigo = equipamento.Codigo,
                    Descricao = equipamento.Descricao,
                    Fabricante = equipamento.Fabricante,
                    Firmware = equipamento.Firmware,
                    IP = equipamento.IP,
                    Local = equipamento.Local,
                    Modelo = equipamento.Modelo,
                    Nsr = equipamento.Nsr,
                    NumeroSerie = equipamento.NumeroSerie,
                    TipoLayout = equipamento.TipoLayout
                };
            }
        }

        /// <summary>
        /// Same contract as RetornarPorId, but matched on NumeroSerie; duplicate serial numbers
        /// throw and an unknown one gives null.
        /// </summary>
        public Domain.Entities.Equipamento RetornarPorNumeroFabricacao(string numeroFabricacao)
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                // A row matches only when NumeroSerie equals the given text under the database's
                // comparison rules.
                var equipamento = session.QueryOver<Entities.Equipamento>()
                                         .Where(e => e.NumeroSerie == numeroFabricacao)
                                         .SingleOrDefault();
                if (equipamento == null)
                    return null;

                return new Domain.Entities.Equipamento
                {
                    Codigo = equipamento.Codigo,
                    Descricao = equipamento.Descricao,
                    Fabricante = equipamento.Fabricante,
                    Firmware = equipamento.Firmware,
                    IP = equipamento.IP,
                    Local = equipamento.Local,
                    Modelo = equipamento.Modelo,
                    Nsr = equipamento.Nsr,
                    NumeroSerie = equipamento.NumeroSerie,
                    TipoLayout = equipamento.TipoLayout
                };
            }
        }

        public IList<Domain.Entities.Equipamento> RetornarTodos()
        {
            using (var session = ConexaoNHibernate.OpenSession(false))
            {
                // The list starts empty, so a query with no matches returns an empty list rather
                // than null.
                var retorno = new List<Domain.Entities.Equipamento>();
                // Selects devices whose TipoLayout is Integracao ('I') with TipoRep 'C', plus any
                // whose Modelo equals the name of the iDAccess or iDFace enum member; Modelo must
                // hold exactly that enum name text to match.
                var modelos = session.QueryOver<Entities.Equipamento>()
                                     .Where(e => (e.TipoLayout == (char)Enum.TipoLayout.Integracao && e.TipoRep == 'C') ||
                                                 e.Modelo == ControlId.iDAccess.ToString() ||
                                                 e.Modelo == Topdata.iDFace.ToString())
                                    .List();

                // Each matched row becomes a new domain object with the same ten fields as the
                // single-row lookups. The order is whatever the database returns, since no OrderBy
                // is set.
                foreach (var equipamento in modelos)
                {
                    retorno.Add(new Domain.Entities.Equipamento
                    {
                        Codigo = equipamento.Codigo,
                        Descricao = equipamento.Descricao,
                        Fabricante = equipamento.Fabricante,
                        Firmware = equipamento.Firmware,
                        IP = equipamento.IP,
                        Local = equipamento.Local,
                        Modelo = equipamento.Modelo,
                        Nsr = equipamento.Nsr,
                        NumeroSerie = equipamento.NumeroSerie,
                        TipoLayout = equipamento.TipoLayout
                    });
                }

                return retorno;
            }
        }
    }
}
