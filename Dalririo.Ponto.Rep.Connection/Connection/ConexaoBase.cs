using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using Dalririo.Ponto.Rep.Domain.Entities;

namespace Dalririo.Ponto.Rep.Connection.Connection
{
    /// <summary>
    /// Shared base of the IConexaoRep implementations.
    /// </summary>
    public abstract class ConexaoBase
    {
        /// <summary>
        /// Fits a name into tamanho characters for the clock's display: the middle names become
        /// initials ("MARIA APARECIDA DA SILVA" gives "MARIA A D SILVA"), and what is still too long
        /// is cut.
        /// </summary>
        public static string ReduzirNomeFuncionario(string nome, int tamanho)
        {
            nome = (nome ?? string.Empty).Trim();
            if (nome.Length <= tamanho)
                return nome;

            var partes = nome.Split(new[] { ' ' }, System.StringSplitOptions.RemoveEmptyEntries);
            if (partes.Length > 2)
                nome = string.Join(" ", new[] { partes[0] }.Concat(partes.Skip(1).Take(partes.Length - 2).Select(p => p.Substring(0, 1))).Concat(new[] { partes[partes.Length - 1] }));

            return nome.Length <= tamanho ? nome : nome.Substring(0, tamanho).TrimEnd();
        }
    
        /// <summary>
        /// The company's registration with its digits: 11 for a CPF, 14 otherwise.
        /// </summary>
        protected static string NumeroInscricao(Empresa empresa)
            => empresa.NumeroInscricao.ToString().PadLeft(empresa.TipoInscricao == Domain.Enum.TipoInscricao.Cpf ? 11 : 14, '0');

        /// <summary>
        /// Reads the punch records (AFD type 3: NSR(9), 3, ddMMyyyy, HHmm, PIS/CPF(12)) from the
        /// lines given, keeping those from the NSR or the date asked; the next NSR is the highest
        /// read plus one, or the one asked when nothing is new.
        /// </summary>
        protected static (List<Marcacao>, long) LerRegistrosAfd(IEnumerable<string> linhas, long nsr, DateTime dataInicio, ConfiguracaoConexao configuracao)
        {
            var marcacoes = new List<Marcacao>();
            var proximoNsr = nsr;
            foreach (var linha in linhas.Where(l => l != null && l.Length >= 34 && l[9] == '3'))
            {
                if (!long.TryParse(linha.Substring(0, 9), out var nsrRegistro) || nsrRegistro < nsr ||
                    !DateTime.TryParseExact(linha.Substring(10, 12), "ddMMyyyyHHmm", CultureInfo.InvariantCulture, DateTimeStyles.None, out var dataHora))
                    continue;

                proximoNsr = Math.Max(proximoNsr, nsrRegistro + 1);
                if (dataHora < dataInicio)
                    continue;

                marcacoes.Add(new Marcacao
                {
                    Nsr = nsrRegistro,
                    DataHoraBatida = dataHora,
                    Funcionario = long.Parse(linha.Substring(22, 12)),
                    Coletor = configuracao.Codigo,
                    NumeroFabricacaoRelogio = configuracao.NumeroSerie
                });
            }

            return (marcacoes, proximoNsr);
        }
    }
}
