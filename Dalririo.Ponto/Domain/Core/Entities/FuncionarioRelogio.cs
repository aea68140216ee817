/*
 * Describes an employee as registered on clocks: badge, registration number, name, PIS, a numeric
 * password, the target collectors, a sent timestamp and a type code. It can also carry a Base64
 * photo.
 */
using Dalririo.Ponto.Rep.Domain.Core.Enums;
using System;
using System.ComponentModel.DataAnnotations;
using System.ComponentModel.DataAnnotations.Schema;

namespace Dalririo.Ponto.Domain.Core.Entities
{
    public class FuncionarioRelogio
    {
        public const string NomeTabela = "APOREP";

        public int Id { get; set; }

        public long EmpresaId { get; set; }
        public long EstabelecimentoId { get; set; }

        public long Cracha { get; set; }
        public long Matricula { get; set; }

        public String Nome { get; set; }
        public long Pis { get; set; }
        public long Senha { get; set; }

        public String Coletores { get; set; }
        /// <summary>
        /// Null until a send time is recorded.
        /// </summary>
        public DateTime? DataEnviado { get; set; }
        public char Tipo { get; set; }

        /// <summary>
        /// Both related entities are get-only, and nothing in this class assigns them.
        /// </summary>
        public Funcionario Funcionario { get; }
        public FuncionarioFoto FuncionarioFoto { get; }

        /// <summary>
        /// NotMapped keeps this property out of the database mapping, so it exists only in memory.
        /// </summary>
        [NotMapped]
        public virtual String FotoImage64 { get; set; }
    }
}
