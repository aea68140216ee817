/*
 * Shows modal message boxes whose caption joins a company name with a heading picked from Titulo.
 * The exception overload logs first, then turns the whole inner-exception chain into extra lines
 * and hands everything to the first overload as an error. The static _nomeEmpresa is shared by
 * every call.
 */
using Dalririo.Ponto.Rep.Configurador.Properties;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using System.Windows.Forms;
using Dalririo.Ponto.Rep.Infra;

namespace Dalririo.Ponto.Rep.Configurador.Utils
{
    public static class Mensagem
    {
        /// <summary>
        /// Used as the caption prefix of every box shown here.
        /// </summary>
        private static string _nomeEmpresa = "Empresa Exemplo";

        public enum Titulo
        {
            Apresentacao,
            Alerta,
            Erro
        }

        /// <summary>
        /// Exibir uma mensagem com ícone de informação, alerta ou erro
        /// </summary>
        /// <param name="titulo">Informação, alerta ou erro</param>
        /// <param name="mensagens">Mensagens</param>
        public static void Mostrar(Titulo titulo, params string[] mensagens)
        {
            // A blank name is replaced by the default and persisted through Config.Salvar before
            // any box is shown.
            if (String.IsNullOrWhiteSpace(_nomeEmpresa))
            {
                _nomeEmpresa = "Empresa Exemplo";
                Config.Salvar(AppConfig.UserMaster, _nomeEmpresa, "wpe_rep");
            }
            
            // With no messages nothing is displayed, so a call with only a Titulo does nothing.
            if (mensagens.Length > 0)
            {
                StringBuilder sb = new StringBuilder();

                foreach (string mensagem in mensagens)
                {
                    // Each message goes on its own line, so ["A","B"] becomes "A", newline, "B".
                    // The Trim below drops the trailing newline.
                    sb.AppendLine(mensagem);
                }

                //Icone inicial
                var icone = MessageBoxIcon.None;
                // This heading and no icon stay in place when titulo is none of the three named
                // values.
                var tituloMensagem = "Mensagem";

                //Verificar qual o ícone deve ser usado
                switch (titulo)
                {
                    case Titulo.Apresentacao:
                        icone = MessageBoxIcon.Information;
                        tituloMensagem = Resources.Apresentacao;
                            break;

                    case Titulo.Alerta:
                        icone = MessageBoxIcon.Exclamation;
                        tituloMensagem = Resources.Alerta;
                            break;

                    case Titulo.Erro:
                        icone = MessageBoxIcon.Error;
                        tituloMensagem = Resources.Erro;
                        break;
                }

                // For Alerta the caption reads "Empresa Exemplo - " followed by the Alerta
                // resource text.
                MessageBox.Show(sb.ToString().Trim(), $"{_nomeEmpresa} - {tituloMensagem}" , MessageBoxButtons.OK, icone, MessageBoxDefaultButton.Button1);

            }
        }

        public static void Mostrar(Exception ex, params string[] mensagens)
        {
            // Logging comes before display, because the loop below moves ex down the chain.
            LogEventos.GravarLog(ex, mensagens);

            List<string> mensagensExibir = new List<string>();
            mensagensExibir.AddRange(mensagens);

            // Caller messages come first, then outer to inner: ["Falha"] with "X" wrapping "Y"
            // shows Falha, X, Y.
            while (ex != null)
            {
                mensagensExibir.Add(ex.Message);
                ex = ex.InnerException;
            }

            Mensagem.Mostrar(Mensagem.Titulo.Erro, mensagensExibir.ToArray());
        }
    }
}
