/*
 * Runs the service in SaaS mode: a ServidorNuvem.Servidor serves the cloud API on a free port from
 * JSON files in the nuvem-teste folder. Banco.Configurar writes the token, cloud URL and send
 * flags that the service reads. Dados seeds the cloud files and the simulated clock,
 * Servico.Executar("saas") runs one cycle and returns its log, and Ler reads back what the cycle
 * wrote. The constructor wipes and recreates the folder so each test starts empty, and a later
 * Configurar call changes the token or port for that test only.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SdkRelogios;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// SaaS mode: the cloud repositories against the cloud API stand-in.
    /// </summary>
    public class NuvemTests : IDisposable
    {
        private readonly ServidorNuvem.Servidor _nuvem;
        private readonly string _dados = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "nuvem-teste");
        /// <summary>
        /// Port for the cloud server, also written into CloudUrl.
        /// </summary>
        private readonly int _porta = Servico.PortaLivre();

        public NuvemTests()
        {
            Relogios.Preparar();
            // The folder is deleted recursively and recreated, so files from an earlier test
            // cannot leak in.
            if (Directory.Exists(_dados))
                Directory.Delete(_dados, true);
            Directory.CreateDirectory(_dados);
            // The server accepts the token "TOKEN"; a test that configures another token gets 401
            // responses.
            _nuvem = new ServidorNuvem.Servidor(_porta, "TOKEN", _dados);
            _nuvem.Iniciar();
            Configurar("TOKEN", _porta);
        }

        public void Dispose() => _nuvem.Parar();

        private static void Configurar(string token, int porta)
            => Banco.Configurar("wpe_rep=" + token, "CloudUrl=http://127.0.0.1:" + porta, "EnviarDataHora=true", "EnviarEmpresa=true", "EnviarFuncionarios=true");

        /// <summary>
        /// Writes one cloud collection, such as configuracoes or empresas, as a JSON file named
        /// after it.
        /// </summary>
        private void Gravar(string nome, object dados) => File.WriteAllText(Path.Combine(_dados, nome + ".json"), JsonConvert.SerializeObject(dados));

        /// <summary>
        /// Returns an empty JArray when the file is absent, so checks on a collection the cycle
        /// never wrote see zero items.
        /// </summary>
        private JArray Ler(string nome) => File.Exists(Path.Combine(_dados, nome + ".json")) ? JArray.Parse(File.ReadAllText(Path.Combine(_dados, nome + ".json"))) : new JArray();

        private void Dados(string modelo = "InnerRepPlus", string ip = "127.0.0.11", int porta = 0)
        {
            Gravar("controle-versao", new ControleVersao { Versao = "17.02" });
            Gravar("configuracoes", new[] { new ConfiguracaoConexao
            {
                Codigo = 1, NumeroSerie = 1001,
                Relogio = { Fabricante = "TopData", Modelo = modelo, Empresa = 1, Local = "Portaria", GravarLog = 'S' },
                Conexao = { Ip = ip, Porta = porta, Senha = "1234", Cpf = 12345678909 }
            } });
            Gravar("empresas", new[] { new Empresa { Id = 1, RazaoSocial = "EMPRESA EXEMPLO LTDA", NumeroInscricao = 12345678000199, TipoInscricao = TipoInscricao.Cnpj, StatusEnvio = StatusEnvioRep.NaoEnviado, Coletores = new long[] { 1 } } });
            Gravar("funcionarios-1", new[]
            {
                new Funcionario { Empresa = 1, Filial = 1, Matricula = 101, Nome = "ANA MARIA", Pis = 12011223344, Tipo = 'I', StatusEnvio = StatusEnvioRep.Pendente },
                new Funcionario { Empresa = 1, Filial = 1, Matricula = 102, Nome = "JOAO", Pis = 12055667788, Tipo = 'I', StatusEnvio = StatusEnvioRep.Pendente }
            });
            Relogios.Gravar("127.0.0.11", new RelogioSimulado
            {
                Senha = "1234",
                Registros = { Relogios.Registro(1, "12011223344", 8), Relogios.Registro(2, "12055667788", 9) }
            });
        }

        [Fact]
        public void Ciclo_saas_leva_empresa_funcionarios_marcacoes_log_status_e_nsr_a_nuvem()
        {
            Dados();

            var log = Servico.Executar("saas");

            Assert.Contains("TokenCloud configurado", log);
            var relogio = Relogios.Ler("127.0.0.11");
            // The company and both employees reached the clock.
            Assert.Equal(("EMPRESA EXEMPLO LTDA", 2), (relogio.Empregador.RazaoSocial, relogio.Usuarios.Count));
            Assert.Equal(new long[] { 1, 2 }, Ler("marcacoes").Select(m => (long)m["nsr"]));
            Assert.Equal(new long[] { 101, 102 }, Ler("funcionarios-enviados-1").Select(f => (long)f["matricula"]));
            // The configuration's NSR moved to the last collected NSR plus one: 2 + 1 = 3.
            Assert.Equal(3L, (long)Ler("configuracoes")[0]["nsr"]);
            // The company is marked Ativa once it has been sent.
            Assert.Equal((int)StatusEnvioRep.Ativa, (int)Ler("empresas")[0]["statusEnvio"]);
            Assert.NotEmpty(Ler("logs"));
            Assert.NotEmpty(Ler("status"));
            Assert.NotEmpty(Ler("integracoes"));
        }

        [Fact]
        public void Ciclo_saas_com_innerface_envia_usuarios_e_a_nuvem_numera_as_marcacoes()
        {
            var porta = Servico.PortaLivre();
            Dados("InnerFace", "127.0.0.1", porta);
            // The clock dials in before the cycle; finally stops it even if Executar throws.
            var relogio = new RelogioInnerFace.ClienteInnerFace($"ws://127.0.0.1:{porta}/pub/chat", Path.Combine(Relogios.Pasta, "127.0.0.11.json"));
            relogio.Iniciar();

            try
            {
                Servico.Executar("saas");
            }
            finally
            {
                relogio.Parar();
            }

            // User ids equal the PIS values and are sorted before comparing, so their order on the
            // clock does not matter.
            Assert.Equal(new long[] { 12011223344, 12055667788 }, Relogios.Ler("127.0.0.11").Usuarios.Select(u => u.Id).OrderBy(i => i));
            // The cloud numbers the punches 1 and 2 in the order they arrive.
            Assert.Equal(new[] { (1L, 12011223344L), (2L, 12055667788L) }, Ler("marcacoes").Select(m => ((long)m["nsr"], (long)m["funcionario"])));
            Assert.Equal((int)OrigemBatida.BiometriaFacial, (int)Ler("marcacoes")[0]["origemBatida"]);
        }

        [Fact]
        public void Nuvem_fora_do_ar_agenda_nova_tentativa()
        {
            // A new free port where this test starts no server, so the cycle cannot reach the
            // cloud.
            Configurar("TOKEN", Servico.PortaLivre());

            Assert.Contains("Erro ao iniciar. Agendando reconexão...", Servico.Executar("saas"));
        }

        [Fact]
        public void Token_recusado_e_registrado_e_o_servico_segue()
        {
            Dados();
            // A token the server does not accept: the log shows 401, the service logs its generic
            // error and carries on, and no punches are saved.
            Configurar("OUTRO", _porta);

            var log = Servico.Executar("saas");

            Assert.Contains("401", log);
            Assert.Contains("Ocorreu um erro durante as transações do serviço", log);
            Assert.Empty(Ler("marcacoes"));
        }

        [Fact]
        public async Task Marcacoes_sem_nsr_em_lotes_de_5000_numeradas_pela_nuvem()
        {
            var configuracao = new ConfiguracaoConexao { Codigo = 7, Relogio = { Fabricante = "TopData", Modelo = "InnerFace", Empresa = 1 } };
            // 12001 punches with no NSR, one minute apart, for collector 7.
            var marcacoes = Enumerable.Range(0, 12001).Select(i => new Marcacao { Coletor = 7, Funcionario = 101, DataHoraBatida = new DateTime(2026, 1, 1).AddMinutes(i) }).ToList();
            // The log is deleted so that only this run's lines are counted.
            File.Delete(Servico.Log);

            Assert.True(await new Repository.Core.Repositories.MarcacaoRepository(new HttpClient()).SalvarMarcacoes(marcacoes, configuracao));

            // 12001 punches in batches of 5000 give 5000, 5000 and 2001, so there are three
            // success lines.
            Assert.Equal(3, File.ReadAllLines(Servico.Log).Count(l => l.Contains("enviado com sucesso")));
            // The cloud numbers all 12001 punches from 1 in the order they were sent.
            Assert.Equal(Enumerable.Range(1, 12001).Select(n => (long)n), Ler("marcacoes").Select(m => (long)m["nsr"]));
        }
    }
}
