/*
 * Company entity whose ColetoresVinculados text holds collector codes separated by semicolons. The
 * Coletores property turns that text into an Int64 array on first read and keeps the array in
 * _coletores.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class EmpresaRelogio
    {
        public const string NomeTabela = "APOREE";

        public virtual Int32 Id { get; set; }
        public virtual Decimal Empresa { get; set; }
        public virtual String ColetoresVinculados { get; set; }
        public virtual String RazaoSocial { get; set; }
        public virtual Decimal NumeroInscricao { get; set; }
        public virtual String Endereco { get; set; }
        public virtual Boolean EmpresaEnviada { get; set; }

        protected virtual Int64[] _coletores { get; set; }
        public virtual Int64[] Coletores
        {
            get
            {
                // The array is built only while _coletores is null, so later changes to
                // ColetoresVinculados do not show up in Coletores on the same instance.
                if (_coletores == null)
                {
                    List<Int64> coletores = new List<Int64>();

                    // For example, "3;x;;7" gives {3, 7}: segments that do not parse are skipped.
                    // Null or blank text gives an empty array.
                    if (!String.IsNullOrWhiteSpace(ColetoresVinculados))
                        foreach (String sColetor in this.ColetoresVinculados.Split(';'))
                            if (Int64.TryParse(sColetor, out Int64 iCodigoColetor))
                                coletores.Add(iCodigoColetor);

                    _coletores = coletores.ToArray();
                }

                return _coletores;
            }
        }
    }
}
