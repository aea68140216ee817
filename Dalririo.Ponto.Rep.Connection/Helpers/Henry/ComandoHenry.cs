/*
 * Builds command strings for the Henry connection. Each static method returns one command made of
 * a fixed prefix followed by fields separated by ] or [. The list and biometric commands append
 * one block per item. Nothing is stored between calls, so callers send the returned strings
 * themselves.
 */
using Dalririo.Ponto.Rep.Domain.Entities;
using System;
using System.Collections.Generic;
using System.Text;

namespace Dalririo.Ponto.Rep.Connection.Helpers.Henry
{
    public class ComandoHenry
    {
        /// <summary>
        /// Uses a two-digit year and a 24-hour clock; both DataHora overloads stamp the current
        /// local time with it.
        /// </summary>
        private const string _formatoData = "dd/MM/yy HH:mm:ss";

        public static string DataHora(DateTime dataInicial, DateTime dataFinal)
            => "EH+00+" + DateTime.Now.ToString(_formatoData) + "]" + dataInicial.ToString("dd/MM/yy") + "]" +
               dataFinal.ToString("dd/MM/yy");

        /// <summary>
        /// Same layout as the overload above, but both date fields hold 00/00/00.
        /// </summary>
        public static string DataHora()
            => "EH+00+" + DateTime.Now.ToString(_formatoData) + "]00/00/00]00/00/00";

        public static string Empresa(int identificador, string cnpj, string cei, string razaoSocial, string local)
            => $"EE+00+{identificador}]{cnpj}]{cei}]{razaoSocial}]{local}";

        /// <summary>
        /// Inputs are inserted as given, so a [ inside any of them would shift every later field.
        /// </summary>
        public static string Usuario(string modoInclusao, string cpf, string login, string senha, string usuario)
            => "ES+00+1]+" + modoInclusao + "[" + cpf + "[" + login + "[" + senha + "[" + usuario + "[111111";

        public static string FuncionarioInclusao(List<Funcionario> funcionarios)
        {
            StringBuilder stringBuilder = new StringBuilder();
            // The header carries the item count, so an empty list yields EU+00+0+.
            stringBuilder.Append("EU+00+").Append(funcionarios.Count).Append("+");

            foreach (Funcionario funcionario in funcionarios)
            {
                // Each entry closes with ], so entries simply follow one another; inclusion writes
                // the fixed fields 0 and 1.
                stringBuilder.Append("I[").Append(funcionario.Pis.ToString()).Append("[").Append(funcionario.Nome).Append("[0[1[").Append(funcionario.CodigoRelogio).Append("]");
            }

            return stringBuilder.ToString();
        }

        public static string FuncionarioExclusao(List<Funcionario> funcionarios)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("EU+00+").Append(funcionarios.Count).Append("+");

            foreach (Funcionario funcionario in funcionarios)
            {
                // Exclusion entries write Empresa and Filial where inclusion writes 0 and 1.
                stringBuilder.Append("E[").Append(funcionario.Pis.ToString()).Append("[").Append(funcionario.Nome).Append("[").Append(funcionario.Empresa).Append("[").Append(funcionario.Filial).Append("[").Append(funcionario.CodigoRelogio).Append("]");
            }

            return stringBuilder.ToString();
        }

        /// <summary>
        /// Size comes before the NSR: nsr 150 with tamanho 10 gives RR+00+N]10]150.
        /// </summary>
        public static string RetornoRegistro(long nsr, int tamanho)
            => string.Format("RR+00+N]{0}]{1}", tamanho, nsr);

        public static string RetornoRegistro(DateTime data, int tamanho)
            => string.Format("RR+00+D]{0}]{1}", tamanho, data.ToString("dd/MM/yyyy HH:mm:ss"));

        /// <summary>
        /// Quantity comes before the index: index 5 with quantidade 20 gives RU+00+20]5.
        /// </summary>
        public static string RetornoFuncionario(int index, int quantidade)
            => string.Format("RU+00+{0}]{1}", quantidade, index);

        public static string RetornoBiometria(int matricula)
            => "RD+00+D]" + matricula;

        /// <summary>
        /// Each template follows its zero-based index and a }: matricula 7, dedo 2, templates a and
        /// b give ED+00+D]7{2{0}a1}b. An empty array leaves the string ending in {.
        /// </summary>
        public static string EnvioBiometria(int matricula, int dedo, string[] templates)
        {
            StringBuilder stringBuilder = new StringBuilder();
            stringBuilder.Append("ED+00+D]").Append(matricula).Append("{").Append(dedo).Append("{");

            for (int i = 0; i < templates.Length; i++)
            {
                stringBuilder.Append(i).Append("}").Append(templates[i]);
            }

            return stringBuilder.ToString();
        }
    }
}
