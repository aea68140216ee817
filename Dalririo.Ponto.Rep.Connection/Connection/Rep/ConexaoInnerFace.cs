/*
 * Adapts RepInnerFace to IConexaoRep, blocking on its asynchronous connect and disconnect. Punches
 * arrive as records with a user id and a date, not as AFD lines, so the NSR returned is always
 * configuracao.Nsr unchanged. Users are sent and removed one at a time through Executar, which
 * logs an exception and turns it into Falha. The user list is read by paging a command through
 * InnerFaceHandler's current connection and awaiting each reply.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Rep.InnerFace;
using Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Comandos;
using Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;
using Dalririo.Ponto.Rep.Infra;
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Connection.Rep
{
    /// <summary>
    /// TopData InnerFace clocks through RepInnerFace: the service listens on the clock's port and the
    /// clock connects to it. Users are enrolled by PIS/CPF, which the punch records carry back.
    /// </summary>
    public class ConexaoInnerFace : ConexaoBase, IConexaoRep
    {
        private readonly RepInnerFace _rep;
        private readonly ConfiguracaoConexao _configuracao;

        public ConexaoInnerFace(ConfiguracaoConexao configuracao)
        {
            _configuracao = configuracao;
            _rep = new RepInnerFace(configuracao);
        }

        /// <summary>
        /// GetAwaiter().GetResult() blocks the caller until the task ends and rethrows its
        /// exception unwrapped.
        /// </summary>
        public bool ConectarRep() => _rep.ConectarColetor().GetAwaiter().GetResult();

        /// <summary>
        /// Blocks in the same way as ConectarRep.
        /// </summary>
        public bool FinalizarConexao() => _rep.DesconectarColetor().GetAwaiter().GetResult();

        /// <summary>
        /// The cycle sends neither time nor company to this model.
        /// </summary>
        public StatusEnvioRep AtualizarHorarioVerao(DateTime dataInicio, DateTime dataFim) => StatusEnvioRep.NaoEnviado;

        public StatusEnvioRep AtualizarRelogio(ConfiguracaoConexao configuracao) => StatusEnvioRep.NaoEnviado;

        public StatusEnvioRep EnviarEmpresa(Empresa empresa) => StatusEnvioRep.NaoEnviado;

        /// <summary>
        /// The clock has no NSR: every record is read, as from the first date.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(long nsr, ConfiguracaoConexao configuracao) => ColetarMarcacoes(DateTime.MinValue, configuracao);

        public (List<Marcacao>, long) ColetarMarcacoes(DateTime dataInicio, ConfiguracaoConexao configuracao)
        {
            // DateTime.MinValue becomes null, so no start date is sent; the second argument is
            // also null.
            var resposta = _rep.ColetarMarcacoes(dataInicio == DateTime.MinValue ? (DateTime?)null : dataInicio, null);
            // Null Registros gives no marks. Every mark is tagged as facial biometrics and keeps
            // the default Nsr.
            var marcacoes = (resposta.Registros ?? new List<Registro>()).Select(r => new Marcacao
            {
                Funcionario = r.UsuarioId,
                DataHoraBatida = r.Data,
                OrigemBatida = OrigemBatida.BiometriaFacial,
                Coletor = configuracao.Codigo,
                NumeroFabricacaoRelogio = configuracao.NumeroSerie
            }).ToList();
            // The configured NSR is returned unchanged, so a caller that stores it does not move
            // forward.
            return (marcacoes, configuracao.Nsr);
        }

        public List<Funcionario> SincronizarFuncionarios(List<Funcionario> funcionarios, ConfiguracaoConexao configuracao)
        {
            // The PIS is the clock user id. SenhaRelogio is parsed inside the lambda, so an empty
            // or non-numeric password throws there, and Executar logs it and gives Falha for that
            // employee only.
            foreach (var funcionario in funcionarios.Where(f => f.Tipo == 'I'))
                funcionario.StatusEnvio = Executar(() => _rep.EnviarFuncionario(new Usuario
                {
                    Id = funcionario.Pis,
                    Nome = funcionario.Nome,
                    Cartao = funcionario.CodigoRelogio,
                    Senha = long.Parse(funcionario.SenhaRelogio),
                    Foto = funcionario.FotoImage64
                }).Sucesso);

            // Without ExcluiFuncionario, exclusions keep their previous status; removal is by PIS.
            if (_configuracao.Envios.ExcluiFuncionario)
                foreach (var funcionario in funcionarios.Where(f => f.Tipo == 'E'))
                    funcionario.StatusEnvio = Executar(() => _rep.ExcluirFuncionario(funcionario.Pis).Sucesso);

            return funcionarios;
        }

        /// <summary>
        /// Pages of getuserlist; the clock tells only the enrolled ids.
        /// </summary>
        public List<Funcionario> RetornarFuncionarios()
        {
            var funcionarios = new List<Funcionario>();
            var primeira = true;
            while (true)
            {
                // The pending reply is obtained before the command goes out and is then awaited
                // synchronously.
                var pendente = InnerFaceHandler.EsperarRespostaAsync();
                // Only the first request carries true; later ones ask for the following page.
                InnerFaceHandler.ConexaoAtual.EnviarComando(JsonConvert.SerializeObject(new ConsultarListaUsuariosCommand(primeira)));
                // An unreadable or null reply leaves resposta null, which the checks below treat
                // as the end.
                var resposta = JsonConvert.DeserializeObject<RespostaListaUsuarios>(pendente.GetAwaiter().GetResult());
                // Only the PIS is filled from EnrollId; name and other fields stay empty.
                funcionarios.AddRange((resposta?.Registros ?? new List<RegistroListaUsuario>()).Select(r => new Funcionario { Pis = r.EnrollId }));
                // Stops on an empty page or at the last index: with Quantidade 250, To 99 asks
                // again, and To 249 stops because 249 >= 249.
                if (resposta?.Registros == null || resposta.Registros.Count == 0 || resposta.To >= resposta.Quantidade - 1)
                    return funcionarios;
                primeira = false;
            }
        }

        public StatusPapelBobina RetornarStatusPapel() => StatusPapelBobina.NaoContemStatus;

        public string RetornarVersaoFirmware() => string.Empty;

        public string RetornarNumeroSerie() => string.Empty;

        /// <summary>
        /// Any exception in the send is logged and reported as Falha instead of propagating.
        /// </summary>
        private static StatusEnvioRep Executar(Func<bool> envio)
        {
            try
            {
                return envio() ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;
            }
            catch (Exception ex)
            {
                LogEventos.GravarLog(ex, "Erro no envio ao InnerFace");
                return StatusEnvioRep.Falha;
            }
        }
    }
}
