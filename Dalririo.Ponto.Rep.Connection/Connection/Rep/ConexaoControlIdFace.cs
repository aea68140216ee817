/*
 * Adapts RepControlIdFace, which exchanges JSON with iDFace clocks, to IConexaoRep. Users are
 * found with Usuario queries filtered by registration equal to the PIS text. The same filter
 * drives both modify-or-create on inclusion and removal on exclusion. A photo, when present, is
 * sent as a Base64 face bound to the device user id. Punches come from the get_afd reply text and
 * go through LerRegistrosAfd. Firmware and serial are fields of the system_information JSON.
 * Company, daylight saving and paper status are not sent or read.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Enum;
using Dalririo.Ponto.Rep.Connection.Rep;
using Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Interface;
using Dalririo.Ponto.Rep.Infra;
using Newtonsoft.Json.Linq;

namespace Dalririo.Ponto.Rep.Connection.Connection.Rep
{
    /// <summary>
    /// ControlId iDFace clocks over HTTP/JSON through RepControlIdFace. Users are kept on the device
    /// by registration, which holds the PIS/CPF its AFD records carry.
    /// </summary>
    public class ConexaoControlIdFace : ConexaoBase, IConexaoRep
    {
        private readonly RepControlIdFace _rep;
        private readonly ConfiguracaoConexao _configuracao;

        public ConexaoControlIdFace(ConfiguracaoConexao configuracao)
        {
            _configuracao = configuracao;
            _rep = new RepControlIdFace(configuracao);
        }

        /// <summary>
        /// Ip and Porta are read from the configuration on every call.
        /// </summary>
        private string Ip => _configuracao.Conexao.Ip;
        private int Porta => _configuracao.Conexao.Porta;

        public bool ConectarRep() => _rep.ConexaoValida;

        /// <summary>
        /// The session simply expires on the device.
        /// </summary>
        public bool FinalizarConexao() => true;

        public StatusEnvioRep AtualizarHorarioVerao(DateTime dataInicio, DateTime dataFim) => StatusEnvioRep.NaoEnviado;

        /// <summary>
        /// Any non-null reply counts as success; its body is not inspected.
        /// </summary>
        public StatusEnvioRep AtualizarRelogio(ConfiguracaoConexao configuracao)
            => _rep.RetornarRespostaConexao(Ip, AcaoConexao.AlterarDataHora, Porta, new DataHora()) != null ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;

        /// <summary>
        /// The AFD is asked from nsr; DateTime.MinValue disables the date filter.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(long nsr, ConfiguracaoConexao configuracao)
            => LerRegistrosAfd(LerAfd(nsr), nsr, DateTime.MinValue, configuracao);

        /// <summary>
        /// Reads from NSR 1 and leaves the date filtering to LerRegistrosAfd, which still advances
        /// the next NSR past every record read.
        /// </summary>
        public (List<Marcacao>, long) ColetarMarcacoes(DateTime dataInicio, ConfiguracaoConexao configuracao)
            => LerRegistrosAfd(LerAfd(1), 1, dataInicio, configuracao);

        /// <summary>
        /// The device keeps no employer.
        /// </summary>
        public StatusEnvioRep EnviarEmpresa(Empresa empresa) => StatusEnvioRep.NaoEnviado;

        public List<Funcionario> SincronizarFuncionarios(List<Funcionario> funcionarios, ConfiguracaoConexao configuracao)
        {
            // Each inclusion gets its own status from EnviarFuncionario, so one failure does not
            // affect the others.
            foreach (var funcionario in funcionarios.Where(f => f.Tipo == 'I'))
                funcionario.StatusEnvio = EnviarFuncionario(funcionario) ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;

            // A deletion is Enviado only when ApagarObjeto returns more than zero; a result of 0
            // is Falha. Without ExcluiFuncionario, exclusions keep their previous status.
            if (_configuracao.Envios.ExcluiFuncionario)
                foreach (var funcionario in funcionarios.Where(f => f.Tipo == 'E'))
                    funcionario.StatusEnvio = _rep.ApagarObjeto(_configuracao, PorRegistro(funcionario).Filtros) > 0 ? StatusEnvioRep.Enviado : StatusEnvioRep.Falha;

            return funcionarios;
        }

        /// <summary>
        /// A null query result gives an empty list. A registration that is not numeric gives PIS 0.
        /// Badge and other fields stay at their defaults.
        /// </summary>
        public List<Funcionario> RetornarFuncionarios()
            => (new Usuario().Get(_configuracao) ?? new Usuario.Parametros[0])
                .Select(u => new Funcionario { Pis = long.TryParse(u.Registro, out var pis) ? pis : 0, Nome = u.Nome }).ToList();

        public StatusPapelBobina RetornarStatusPapel() => StatusPapelBobina.NaoContemStatus;

        /// <summary>
        /// Empty when the reply is blank or has no "version" field.
        /// </summary>
        public string RetornarVersaoFirmware() => InformacaoSistema("version");

        /// <summary>
        /// Empty when the reply is blank or has no "serial" field.
        /// </summary>
        public string RetornarNumeroSerie() => InformacaoSistema("serial");

        /// <summary>
        /// The users whose registration is the employee's PIS/CPF.
        /// </summary>
        private static Usuario PorRegistro(Funcionario funcionario)
            => new Usuario().AdicionarFiltro(Comparador.Igual, new Usuario.Parametros { Registro = funcionario.Pis.ToString() });

        /// <summary>
        /// Changes the user with this registration, or creates it; then sends the photo when the
        /// employee has one.
        /// </summary>
        private bool EnviarFuncionario(Funcionario funcionario)
        {
            // Only registration and name are sent; the device-side record is keyed by the PIS
            // text.
            var dados = new Usuario.Parametros { Registro = funcionario.Pis.ToString(), Nome = funcionario.Nome };
            // The device is queried each time, and the first match decides between change and
            // create.
            var existente = PorRegistro(funcionario).Get(_configuracao)?.FirstOrDefault();
            // On a change, the photo goes to the existing user's id.
            var id = existente?.Id;
            if (existente != null)
            {
                // A change that affects no object stops here with false, and no photo is sent.
                if (_rep.AlterarObjeto(_configuracao, dados, PorRegistro(funcionario).Filtros) == 0)
                    return false;
            }
            else
                id = _rep.CadastrarObjeto(_configuracao, new Usuario(dados))?.FirstOrDefault();

            // Reached when creation returned no id. The employee is Falha and the photo is not
            // attempted.
            if (id == null)
                return false;

            // Without a photo path, or when the file does not exist, the photo is skipped and the
            // employee still counts as sent.
            if (!string.IsNullOrWhiteSpace(funcionario.LocalFoto) && File.Exists(funcionario.LocalFoto))
            {
                // The timestamp is the current Unix time in seconds, cast to int.
                var face = new Face.EnviarListaFace
                {
                    EnviarFace = new[] { new Face.EnviarFace { UserId = id, Timestamp = (int)DateTimeOffset.Now.ToUnixTimeSeconds(), Image64 = Convert.ToBase64String(File.ReadAllBytes(funcionario.LocalFoto)) } }
                };
                // A null reply marks the photo as failed. The device's last message is logged, and
                // the whole employee becomes Falha even though the user record was already saved.
                if (_rep.CadastrarObjeto(Ip, face, Porta) == null)
                {
                    LogEventos.GravarLog("Foto não enviada: ", funcionario.Nome, " - ", _rep.UltimaMensagem(Ip, Porta).Mensagem);
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// No reply becomes an empty string, so LerRegistrosAfd sees no lines and returns the NSR
        /// asked.
        /// </summary>
        private IEnumerable<string> LerAfd(long nsr)
            => (_rep.RetornarRespostaConexao(Ip, AcaoConexao.BuscarAFD, Porta, new Nsr.NsrInicial { Nsr = nsr }) ?? string.Empty)
                .Split(new[] { '\r', '\n' }, StringSplitOptions.RemoveEmptyEntries);

        private string InformacaoSistema(string campo)
        {
            var resposta = _rep.RetornarRespostaConexao(Ip, AcaoConexao.InformacoesSistema, Porta);
            // A blank reply and a missing field both give an empty string.
            return string.IsNullOrWhiteSpace(resposta) ? string.Empty : JObject.Parse(resposta)[campo]?.ToString() ?? string.Empty;
        }
    }
}
