/*
 * Each test writes a simulated clock file named "henry", with one old user and three punches, and
 * starts a ServidorHenry that serves that file with the credentials it will accept. It then drives
 * the connection that GerenciamentoConexao.RetornaConexao builds for a Hexa or Prisma model, and
 * reads the file back with Relogios.Ler to see what changed on the clock. Iniciar must run before
 * any connection call, because it creates the server and the configuration takes its port from
 * that server. Dispose stops whichever server is current at the end of the test.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Connection;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Infra;
using RelogioHenry;
using SdkRelogios;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// Henry clocks through RetornaConexao against the TCP stand-in.
    /// </summary>
    public class ConexaoHenryTests : IDisposable
    {
        /// <summary>
        /// Names the clock file; the server reads Path.Combine(Relogios.Pasta, Arquivo + ".json")
        /// and Relogios.Gravar/Ler use the same name.
        /// </summary>
        private const string Arquivo = "henry";
        /// <summary>
        /// Holds the current server so Dispose can stop it; the first test replaces it mid-test,
        /// and Dispose then stops the replacement.
        /// </summary>
        private ServidorHenry _servidor;

        /// <summary>
        /// xUnit builds a new instance per test, so each test starts from the same file: user
        /// ANTIGO (PIS 999, card 9) and NSRs 1 to 3 for PIS 111, 222 and 111.
        /// </summary>
        public ConexaoHenryTests()
        {
            Relogios.Preparar();
            Relogios.Gravar(Arquivo, new RelogioSimulado
            {
                Usuarios = { new UsuarioRelogio { Nome = "ANTIGO", Pis = "999", Cartao = "9" } },
                Registros = { Relogios.Registro(1, "111", 8), Relogios.Registro(2, "222", 9), Relogios.Registro(3, "111", 12) }
            });
        }

        /// <summary>
        /// _servidor stays null until Iniciar runs, hence the null-conditional call.
        /// </summary>
        public void Dispose() => _servidor?.Parar();

        /// <summary>
        /// senhaInformada overrides only the password the client sends; for example,
        /// Iniciar("Hexa", "admin", "1234", "9999") makes the server expect 1234 while the client
        /// sends 9999. Null user and password give the server null credentials and the client empty
        /// strings.
        /// </summary>
        private ConfiguracaoConexao Iniciar(string modelo, string usuario = null, string senha = null, string senhaInformada = null)
        {
            _servidor = new ServidorHenry(Path.Combine(Relogios.Pasta, Arquivo + ".json"), usuario, senha);
            // Started with port 0; the configuration below reads _servidor.Porta, so it has to be
            // built after this call.
            _servidor.Iniciar(0);
            return new ConfiguracaoConexao
            {
                Codigo = 1,
                NumeroSerie = 1001,
                Relogio = { Fabricante = "Henry", Modelo = modelo },
                Conexao = { Ip = "127.0.0.1", Porta = _servidor.Porta, Usuario = usuario ?? "", Senha = senhaInformada ?? senha ?? "" },
                Envios = { ExcluiFuncionario = true }
            };
        }

        [Fact]
        public void Hexa_autentica_e_envia_comando_encriptado()
        {
            var configuracao = Iniciar("Hexa", "admin", "1234");
            var conexao = GerenciamentoConexao.RetornaConexao(configuracao);

            Assert.True(conexao.ConectarRep());
            Assert.Equal(StatusEnvioRep.Enviado, conexao.AtualizarRelogio(null));
            Assert.NotNull(Relogios.Ler(Arquivo).DataHora);
            // Only the user seeded in the file is listed, which shows the list is read from the
            // clock.
            Assert.Equal(new long[] { 999 }, conexao.RetornarFuncionarios().Select(f => f.Pis));

            // The clock restarts and drops the connection: the next command connects again.
            _servidor.Parar();
            // Same file and credentials, restarted on the port the existing configuration already
            // points at, so the old connection object can reach it.
            _servidor = new ServidorHenry(Path.Combine(Relogios.Pasta, Arquivo + ".json"), "admin", "1234");
            _servidor.Iniciar(configuracao.Conexao.Porta);
            Assert.Equal(StatusEnvioRep.Enviado, conexao.AtualizarRelogio(null));
            Assert.True(conexao.FinalizarConexao());
        }

        [Fact]
        public void Hexa_com_senha_errada_e_recusado_e_o_erro_descrito_no_log()
        {
            var conexao = GerenciamentoConexao.RetornaConexao(Iniciar("Hexa", "admin", "1234", "9999"));
            // The log is deleted first so the assertion sees only the text written by this failed
            // attempt.
            File.Delete(LogEventos.Arquivo);

            Assert.False(conexao.ConectarRep());
            Assert.Contains("30 - Usuário ou senha de autenticação inválidos", File.ReadAllText(LogEventos.Arquivo));
        }

        [Fact]
        public void Prisma_em_quadros_simples_empresa_funcionarios_e_marcacoes()
        {
            // Prisma is started without credentials, so the server gets null and the client sends
            // empty strings.
            var configuracao = Iniciar("Prisma");
            var conexao = GerenciamentoConexao.RetornaConexao(configuracao);
            Assert.True(conexao.ConectarRep());

            conexao.EnviarEmpresa(new Empresa { RazaoSocial = "EMPRESA EXEMPLO LTDA", NumeroInscricao = 12345678000199, TipoInscricao = TipoInscricao.Cnpj, Local = "Portaria" });
            // With ExcluiFuncionario set, ANA (type 'I') is added and ANTIGO (type 'E') is
            // removed; the clock keeps ANA's Matricula 101 as her card.
            var funcionarios = conexao.SincronizarFuncionarios(new List<Funcionario>
            {
                new Funcionario { Nome = "ANA", Pis = 111, Matricula = 101, Tipo = 'I' },
                new Funcionario { Nome = "ANTIGO", Pis = 999, Tipo = 'E' }
            }, configuracao);
            // Collecting from NSR 2 returns NSRs 2 and 3, and the next NSR is the last one plus
            // one: 3 + 1 = 4.
            var (marcacoes, proximo) = conexao.ColetarMarcacoes(2, configuracao);

            var relogio = Relogios.Ler(Arquivo);
            Assert.Equal(("12345678000199", "EMPRESA EXEMPLO LTDA", "Portaria"), (relogio.Empregador.Inscricao, relogio.Empregador.RazaoSocial, relogio.Local));
            Assert.Equal(new[] { ("111", "101") }, relogio.Usuarios.Select(u => (u.Pis, u.Cartao)));
            Assert.All(funcionarios, f => Assert.True(f.Enviado));
            Assert.Equal(new long[] { 2, 3 }, marcacoes.Select(m => m.Nsr));
            // marcacoes[1] is NSR 3, which belongs to PIS 111.
            Assert.Equal((111L, 4L), (marcacoes[1].Funcionario, proximo));
            // Asking from NSR 4, past the last punch, still gives 4 as the next NSR.
            Assert.Equal(4, conexao.ColetarMarcacoes(4, configuracao).Item2);
        }
    }
}
