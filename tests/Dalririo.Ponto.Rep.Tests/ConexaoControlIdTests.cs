/*
 * Each test gets a fresh clock file at one IP, holding user ANTIGO (PIS 999) and records 1 to 3.
 * The test then drives it through the connection GerenciamentoConexao.RetornaConexao builds and
 * checks the saved file with Relogios.Ler.
 */
using System.Collections.Generic;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Connection;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using SdkRelogios;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// ControlId clocks through RetornaConexao against the RepCid stand-in.
    /// </summary>
    public class ConexaoControlIdTests
    {
        private const string Ip = "127.0.0.31";

        /// <summary>
        /// xUnit creates a new instance for each test, so every test starts from this clock state.
        /// </summary>
        public ConexaoControlIdTests()
        {
            Relogios.Preparar();
            Relogios.Gravar(Ip, new RelogioSimulado
            {
                Usuario = "admin",
                Senha = "1234",
                Usuarios = { new UsuarioRelogio { Nome = "ANTIGO", Pis = "999" } },
                Registros = { Relogios.Registro(1, "111", 8), Relogios.Registro(2, "222", 9), Relogios.Registro(3, "111", 12) }
            });
        }

        /// <summary>
        /// The defaults match the clock written in the constructor, so each call overrides only the
        /// value under test.
        /// </summary>
        private static ConfiguracaoConexao Configuracao(string modelo, string usuario = "admin", string senha = "1234", long cpf = 12345678909) => new ConfiguracaoConexao
        {
            Codigo = 1,
            NumeroSerie = 1001,
            Relogio = { Fabricante = "ControlId", Modelo = modelo },
            Conexao = { Ip = Ip, Usuario = usuario, Senha = senha, Cpf = cpf },
            Envios = { ExcluiFuncionario = true }
        };

        [Fact]
        public void IdClass_exige_cpf_e_credenciais()
        {
            // A CPF of 0 or a wrong password makes ConectarRep return false even though the clock
            // exists.
            Assert.False(GerenciamentoConexao.RetornaConexao(Configuracao("IdClass", cpf: 0)).ConectarRep());
            Assert.False(GerenciamentoConexao.RetornaConexao(Configuracao("IdClass", senha: "errada")).ConectarRep());
            Assert.True(GerenciamentoConexao.RetornaConexao(Configuracao("IdClass")).ConectarRep());
            var semRelogio = Configuracao("IdClass");
            semRelogio.Conexao.Ip = "127.0.0.39";
            Assert.False(GerenciamentoConexao.RetornaConexao(semRelogio).ConectarRep());
        }

        [Fact]
        public void IdX_envia_empresa_e_funcionarios_e_coleta_do_nsr()
        {
            var configuracao = Configuracao("IdX");
            var conexao = GerenciamentoConexao.RetornaConexao(configuracao);
            Assert.True(conexao.ConectarRep());

            Assert.Equal(StatusEnvioRep.Enviado, conexao.EnviarEmpresa(new Empresa { RazaoSocial = "EMPRESA EXEMPLO LTDA", NumeroInscricao = 12345678000199, TipoInscricao = TipoInscricao.Cnpj, Local = "Portaria" }));
            conexao.SincronizarFuncionarios(new List<Funcionario>
            {
                new Funcionario { Nome = "ANA", Pis = 111, Matricula = 101, Tipo = 'I' },
                new Funcionario { Nome = "ANTIGO", Pis = 999, Tipo = 'E' }
            }, configuracao);
            // Asks for records from NSR 2, so record 1 is skipped.
            var (marcacoes, proximo) = conexao.ColetarMarcacoes(2, configuracao);

            var relogio = Relogios.Ler(Ip);
            Assert.Equal(("12345678000199", "Portaria"), (relogio.Empregador.Inscricao, relogio.Local));
            // ANA is added and the 'E' employee with PIS 999 is removed, leaving one user.
            Assert.Equal(new[] { "111" }, relogio.Usuarios.Select(u => u.Pis));
            // The 101 comes back from the card field, where GravarUsuario stores the registration
            // number.
            Assert.Equal(new long[] { 101 }, conexao.RetornarFuncionarios().Select(f => f.Cracha));
            Assert.Equal(new long[] { 2, 3 }, marcacoes.Select(m => m.Nsr));
            // NSRs 2 and 3 were read, so the next one to ask for is 3 + 1.
            Assert.Equal(4, proximo);
            // With no record from 4 onward, the next NSR stays at 4.
            Assert.Equal(4, conexao.ColetarMarcacoes(4, configuracao).Item2);
        }
    }
}
