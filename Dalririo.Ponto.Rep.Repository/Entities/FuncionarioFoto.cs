/*
 * Maps an employee key (Empresa, Estabelecimento, Matricula as Int64) to a photo path string.
 * There is no logic.
 */
using System;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class FuncionarioFoto : Base<FuncionarioFoto>
    {
        public const string NomeTabela = "FOL261";
        public virtual Int64 Empresa { get; set; }
        public virtual Int64 Estabelecimento { get; set; }
        public virtual Int64 Matricula { get; set; }
        public virtual String CaminhoFoto { get; set; }
    }
}
