/*
 * Covers the TopData Inner models InnerRepPlus, InnerRepPlusV5 and the legacy Bio against a
 * simulated clock file named after the IP, holding password 1234, user ANTIGO (PIS 999) and NSRs 1
 * to 3. The Plus models need a nonzero CPF and the right password to connect, and Bio connects
 * with CPF 0 in its test. Bio holds the employee list until FinalizarConexao, while Plus and V5
 * write it straight away. The constructor rewrites the file before each test, and nothing stays
 * running, so no Dispose is needed. One test also runs ConfiguracaoConexaoService over the
 * database prepared by Banco.
 */
using System;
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
    /// TopData Inner clocks through RetornaConexao against the SDK stand-in.
    /// </summary>
    public class ConexaoInnerTests
    {
        /// <summary>
        /// Also the name of the clock file read by Relogios.Ler.
        /// </summary>
        private const string Ip = "127.0.0.21";

        public ConexaoInnerTests()
        {
            Relogios.Preparar();
            Relogios.Gravar(Ip, new RelogioSimulado
            {
                Senha = "1234",
                Usuarios = { new UsuarioRelogio { Nome = "ANTIGO", Pis = "999" } },
                Registros = { Relogios.Registro(1, "111", 8), Relogios.Registro(2, "222", 9), Relogios.Registro(3, "111", 12) }
            });
        }

        /// <summary>
        /// The defaults match the clock: a nonzero CPF, password 1234 and no deletion.
        /// </summary>
        private static ConfiguracaoConexao Configuracao(string modelo, long cpf = 12345678909, string senha = "1234", bool exclui = false) => new ConfiguracaoConexao
        {
            Codigo = 1,
            NumeroSerie = 1001,
            Relogio = { Fabricante = "TopData", Modelo = modelo, Local = "Portaria" },
            Conexao = { Ip = Ip, Cpf = cpf, Senha = senha },
            Envios = { ExcluiFuncionario = exclui }
        };

        /// <summary>
        /// A new list on each call, since a sync sets Enviado and StatusEnvio on the items; ANA is
        /// an inclusion and ANTIGO an exclusion.
        /// </summary>
        private static List<Funcionario> Funcionarios() => new List<Funcionario>
        {
            new Funcionario { Nome = "ANA", Pis = 111, Matricula = 101, Tipo = 'I' },
            new Funcionario { Nome = "ANTIGO", Pis = 999, Matricula = 109, Tipo = 'E' }
        };

        /// <summary>
        /// Its RazaoSocial, inscription and Local are read back from the clock file after sending.
        /// </summary>
        private static readonly Empresa Empresa = new Empresa { RazaoSocial = "EMPRESA EXEMPLO LTDA", NumeroInscricao = 12345678000199, TipoInscricao = TipoInscricao.Cnpj, Local = "Portaria" };

        [Fact]
        public void Plus_sem_cpf_ou_com_senha_errada_nao_conecta()
        {
            // With CPF 0 a Plus model refuses to connect, and a clock update on a new connection
            // reports Falha.
            Assert.False(GerenciamentoConexao.RetornaConexao(Configuracao("InnerRepPlus", cpf: 0)).ConectarRep());
            Assert.Equal(StatusEnvioRep.Falha, GerenciamentoConexao.RetornaConexao(Configuracao("InnerRepPlus", cpf: 0)).AtualizarRelogio(null));
            Assert.False(GerenciamentoConexao.RetornaConexao(Configuracao("InnerRepPlus", senha: "9")).ConectarRep());
            Assert.True(GerenciamentoConexao.RetornaConexao(Configuracao("InnerRepPlus")).ConectarRep());
        }

        [Theory]
        [InlineData("InnerRepPlus")]
        [InlineData("InnerRepPlusV5")]
        public void Plus_e_v5_enviam_hora_empresa_e_funcionarios_excluindo_so_quando_configurado(string modelo)
        {
            var conexao = GerenciamentoConexao.RetornaConexao(Configuracao(modelo));
            Assert.True(conexao.ConectarRep());

            Assert.Equal(StatusEnvioRep.Enviado, conexao.AtualizarRelogio(null));
            Assert.Equal(StatusEnvioRep.Enviado, conexao.EnviarEmpresa(Empresa));
            var enviados = conexao.SincronizarFuncionarios(Funcionarios(), null);

            var relogio = Relogios.Ler(Ip);
            Assert.NotNull(relogio.DataHora);
            Assert.Equal(("12345678000199", "EMPRESA EXEMPLO LTDA", "Portaria"), (relogio.Empregador.Inscricao, relogio.Empregador.RazaoSocial, relogio.Local));
            // Without ExcluiFuncionario the 'E' entry is ignored: ANTIGO stays and ANA is
            // appended, giving 999 then 111.
            Assert.Equal(new[] { "999", "111" }, relogio.Usuarios.Select(u => u.Pis));
            Assert.True(enviados[0].Enviado);
            Assert.Equal(new long[] { 999, 111 }, conexao.RetornarFuncionarios().Select(f => f.Pis));

            // A second connection with deletion enabled, on the same file, removes ANTIGO and
            // leaves only 111.
            var comExclusao = GerenciamentoConexao.RetornaConexao(Configuracao(modelo, exclui: true));
            comExclusao.ConectarRep();
            comExclusao.SincronizarFuncionarios(Funcionarios(), null);
            Assert.Equal(new[] { "111" }, Relogios.Ler(Ip).Usuarios.Select(u => u.Pis));
        }

        [Fact]
        public void V5_com_a_lista_recusada_marca_as_inclusoes_com_erro()
        {
            var conexao = GerenciamentoConexao.RetornaConexao(Configuracao("InnerRepPlusV5"));
            Assert.True(conexao.ConectarRep());

            // The clock file is deleted after connecting, so the clock refuses the list and the
            // inclusion comes back with ERRO.
            System.IO.File.Delete(System.IO.Path.Combine(Relogios.Pasta, Ip + ".json"));

            Assert.Equal(StatusEnvioRep.ERRO, conexao.SincronizarFuncionarios(Funcionarios(), null)[0].StatusEnvio);
        }

        [Fact]
        public void Legado_envia_empresa_e_lista_ao_finalizar_substituindo_a_do_relogio()
        {
            var conexao = GerenciamentoConexao.RetornaConexao(Configuracao("Bio", cpf: 0));
            Assert.True(conexao.ConectarRep());

            conexao.EnviarEmpresa(Empresa);
            // After the sync the clock still lists only 999, because Bio holds the list.
            conexao.SincronizarFuncionarios(Funcionarios().Take(1).ToList(), null);
            Assert.Equal(new[] { "999" }, Relogios.Ler(Ip).Usuarios.Select(u => u.Pis));

            // Closing the connection sends the held list, replacing the clock's list with 111, and
            // writes the company.
            Assert.True(conexao.FinalizarConexao());
            var relogio = Relogios.Ler(Ip);
            Assert.Equal(new[] { "111" }, relogio.Usuarios.Select(u => u.Pis));
            Assert.Equal("EMPRESA EXEMPLO LTDA", relogio.Empregador.RazaoSocial);
        }

        [Fact]
        public async System.Threading.Tasks.Task Servico_envia_horario_de_verao_le_o_papel_e_filtra_relogios()
        {
            Banco.Configurar();
            Banco.Limpar();
            // Registers clock code 1 as TopData InnerRepPlus at Ip, the record
            // RetornarConfiguracoes queries below.
            Banco.Relogio(1, "TopData", "InnerRepPlus", Ip);
            var configuracao = Configuracao("InnerRepPlus");
            configuracao.Envios.EnviaHorarioVerao = true;
            configuracao.Envios.DataInicioHorarioDeVerao = new DateTime(2026, 10, 18);
            configuracao.Envios.DataFimHorarioDeVerao = new DateTime(2027, 2, 21);
            var servico = new Domain.Service.ConfiguracaoConexaoService(new Repository.Repositories.ConfiguracaoConexaoRepository(), new Repository.Repositories.LogRepository(), new Repository.Repositories.StatusRepository());
            var conexao = GerenciamentoConexao.RetornaConexao(configuracao);
            conexao.ConectarRep();

            await servico.EnviarHorarioVerao(conexao, configuracao);
            await servico.RetornarStatusPapel(conexao, configuracao);

            // The clock stores the period as start-end, each as dd/MM/yy.
            Assert.Equal("18/10/26-21/02/27", Relogios.Ler(Ip).HorarioVerao);
            // Both results are written into configuracao.Status, not returned.
            Assert.Equal((StatusEnvioRep.Enviado, StatusPapelBobina.CODIGO_NONE), (configuracao.Status.StatusEnvioHorarioDeVerao, configuracao.Status.StatusPapelBobina));
            // The fragments "top" and "plus" select the registered TopData InnerRepPlus clock,
            // while "henry" matches none.
            Assert.Equal(new long[] { 1 }, (await servico.RetornarConfiguracoes("top", "plus")).Select(c => c.Codigo));
            Assert.Empty(await servico.RetornarConfiguracoes("henry"));
        }

        [Theory]
        [InlineData("InnerRepPlus")]
        [InlineData("Bio")]
        public void Marcacoes_a_partir_do_nsr_e_proximo_nsr(string modelo)
        {
            var configuracao = Configuracao(modelo);
            var conexao = GerenciamentoConexao.RetornaConexao(configuracao);
            conexao.ConectarRep();

            // From NSR 2 the result is NSRs 2 and 3; the first is PIS 222 at hour 9, with
            // NumeroFabricacaoRelogio taken from the configuration's 1001, and the next NSR is 3 +
            // 1 = 4.
            var (marcacoes, proximo) = conexao.ColetarMarcacoes(2, configuracao);
            Assert.Equal(new long[] { 2, 3 }, marcacoes.Select(m => m.Nsr));
            Assert.Equal((222L, new DateTime(2026, 12, 1, 9, 0, 0), 1001L), (marcacoes[0].Funcionario, marcacoes[0].DataHoraBatida.Value, marcacoes[0].NumeroFabricacaoRelogio));
            Assert.Equal(4, proximo);
            // The is var pattern deconstructs the tuple: from NSR 4 there are no punches, and the
            // next NSR stays 4.
            Assert.Equal((0, 4L), (conexao.ColetarMarcacoes(4, configuracao) is var (nada, mesmo) ? (nada.Count, mesmo) : default));
            // From hour 10 only NSR 3 (hour 12) remains, since NSR 1 is at hour 8 and NSR 2 at
            // hour 9.
            Assert.Equal(new long[] { 3 }, conexao.ColetarMarcacoes(new DateTime(2026, 12, 1, 10, 0, 0), configuracao).Item1.Select(m => m.Nsr));
        }
    }
}
