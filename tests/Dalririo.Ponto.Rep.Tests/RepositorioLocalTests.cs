/*
 * Exercises each local repository directly against the test database that Banco configures and
 * empties. Rows are seeded with Banco helpers, and results are checked both through the
 * repositories and through raw SQL via Banco.Valor. The tests cover which clocks and employees are
 * picked, how punches are matched and stored, where saved NSR, status and log values land, and the
 * call that starts integration.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Threading.Tasks;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using Dalririo.Ponto.Rep.Domain.Service;
using Dalririo.Ponto.Rep.Repository.Repositories;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// The local repositories against MariaDB, as the service joins them.
    /// </summary>
    public class RepositorioLocalTests
    {
        /// <summary>
        /// xUnit builds a new instance for each test, so every test starts from the same
        /// configured, empty database.
        /// </summary>
        public RepositorioLocalTests()
        {
            Banco.Configurar();
            Banco.Limpar();
        }

        /// <summary>
        /// The serial number is 1000 plus the code, so the default code 1 gives 1001, the value
        /// later checked in APO216.MCO_NUM_FAB_REP.
        /// </summary>
        private static ConfiguracaoConexao Configuracao(long codigo = 1, string fabricante = "TopData", string modelo = "InnerRepPlus") => new ConfiguracaoConexao
        {
            Codigo = codigo,
            NumeroSerie = 1000 + codigo,
            Relogio = { Empresa = 1, Fabricante = fabricante, Modelo = modelo, GravarLog = 'N' }
        };

        [Fact]
        public async Task Relogios_da_integracao_em_ordem_de_codigo_e_nsr_salvo()
        {
            Banco.Empresa("03;");
            // The expectations show the plain call returns only clocks 1 and 3, in code order,
            // leaving out clock 2 and the blank-IP clock 4. The call filtered by "top" returns the
            // two TopData clocks 3 and 4.
            Banco.Relogio(3, "TopData", "InnerRepPlus", "127.0.0.13");
            Banco.Relogio(1, "ControlId", "Iclock260", "127.0.0.11", tipoRep: 'X');
            Banco.Relogio(2, "Henry", "Prisma", "127.0.0.12", tipoRep: 'X');
            Banco.Relogio(4, "TopData", "InnerRepPlus", "");
            var repositorio = new ConfiguracaoConexaoRepository();

            var configuracoes = repositorio.RetornarConfiguracoes().ToList();

            Assert.Equal(new long[] { 1, 3 }, configuracoes.Select(c => c.Codigo));
            Assert.Equal(12345678909, configuracoes[1].Conexao.Cpf);
            Assert.Equal(new long[] { 3, 4 }, (await repositorio.RetornarConfiguracoes("top", "", true)).Select(c => c.Codigo));
            // Changing Nsr on the returned configuration and saving it must write 42 into clock
            // 3's REL_NUM_NSR.
            configuracoes[1].Nsr = 42;
            await repositorio.Salvar(configuracoes[1]);
            Assert.Equal(42M, Banco.Valor("SELECT REL_NUM_NSR FROM APO001 WHERE REL_COD_REL = @p0", 3));
        }

        [Fact]
        public async Task Empresa_pelo_coletor_e_marca_de_enviada()
        {
            // The company lists collectors 1 and 3, so lookup by 2 finds nothing, and the status
            // saved after the lookup by collector 3 reads back through collector 1.
            Banco.Empresa("01;03;");
            var repositorio = new EmpresaRepository();

            var empresa = await repositorio.RetornarEmpresaPorColetor(3);

            Assert.Null(await repositorio.RetornarEmpresaPorColetor(2));
            Assert.Equal((1L, 12345678000199L, "EMPRESA EXEMPLO LTDA", StatusEnvioRep.NaoEnviada), (empresa.Id, empresa.NumeroInscricao, empresa.RazaoSocial, empresa.StatusEnvio));
            Assert.Equal(new long[] { 1, 3 }, empresa.Coletores);
            empresa.StatusEnvio = StatusEnvioRep.Ativa;
            await repositorio.Salvar(empresa);
            Assert.Equal(StatusEnvioRep.Ativa, (await repositorio.RetornarEmpresaPorColetor(1)).StatusEnvio);
        }

        [Fact]
        public async Task Funcionarios_para_envio_nunca_enviados_e_ativos_ou_demitidos_hoje()
        {
            // Dates are held as yyyyMMdd integers such as 20240101, so the dismissal filter can be
            // checked on both sides of today.
            var hoje = int.Parse(DateTime.Today.ToString("yyyyMMdd"));
            var ontem = int.Parse(DateTime.Today.AddDays(-1).ToString("yyyyMMdd"));
            var amanha = int.Parse(DateTime.Today.AddDays(1).ToString("yyyyMMdd"));
            Banco.Relogio(1, "TopData", "InnerRepPlus", "127.0.0.11");
            // Expected pick is 101 (active), 104 (dismissed today), 106 (its list includes 01) and
            // 107 (dismissed tomorrow). 102 was already sent, 103 was dismissed yesterday, and 105
            // is only on 02.
            Banco.Funcionario(101, "ATIVO", 111, 0, 20200101, coletores: "01");
            Banco.Funcionario(102, "JA ENVIADO", 222, 0, 20200101, coletores: "01", dataEnviado: 20240101);
            Banco.Funcionario(103, "DEMITIDO ONTEM", 333, 0, 20200101, ontem, coletores: "01");
            Banco.Funcionario(104, "DEMITIDO HOJE", 444, 0, 20200101, hoje, coletores: "01");
            Banco.Funcionario(105, "OUTRO RELOGIO", 555, 0, 20200101, coletores: "02");
            Banco.Funcionario(106, "DOIS RELOGIOS", 666, 0, 20200101, coletores: "01;02;");
            Banco.Funcionario(107, "DEMITIDO AMANHA", 777, 0, 20200101, amanha, coletores: "01");
            var repositorio = FuncionarioRepository.Instancia;

            var funcionarios = await repositorio.RetornarFuncionariosParaEnvio(1);

            Assert.Equal(new long[] { 101, 104, 106, 107 }, funcionarios.Select(f => f.Matricula).OrderBy(m => m));
            Assert.Equal(new DateTime(2020, 1, 1), funcionarios[0].DataAdmissao);
            // Only employees marked Enviado get today's date in ARF_DT_ENV; 104, marked Falha,
            // keeps 0.
            funcionarios.Single(f => f.Matricula == 101).StatusEnvio = StatusEnvioRep.Enviado;
            funcionarios.Single(f => f.Matricula == 104).StatusEnvio = StatusEnvioRep.Falha;
            funcionarios.Single(f => f.Matricula == 106).StatusEnvio = StatusEnvioRep.Enviado;
            await repositorio.SalvarFuncionariosEnviados(funcionarios, 1);
            Assert.Equal((decimal)hoje, Banco.Valor("SELECT ARF_DT_ENV FROM APOREP WHERE ARF_COD_FUN = @p0", 101));
            Assert.Equal((decimal)hoje, Banco.Valor("SELECT ARF_DT_ENV FROM APOREP WHERE ARF_COD_FUN = @p0", 106));
            Assert.Equal(0M, Banco.Valor("SELECT ARF_DT_ENV FROM APOREP WHERE ARF_COD_FUN = @p0", 104));
        }

        [Fact]
        public async Task Relogio_bio_da_topdata_reenvia_todos()
        {
            // With the TopData Bio model, an employee that already has a sent date is still
            // returned.
            Banco.Relogio(1, "TopData", "Bio", "127.0.0.11");
            Banco.Funcionario(102, "JA ENVIADO", 222, 0, 20200101, coletores: "01", dataEnviado: 20240101);

            Assert.Single(await FuncionarioRepository.Instancia.RetornarFuncionariosParaEnvio(1));
        }

        [Fact]
        public async Task Marcacoes_casadas_por_pis_ou_cpf_nas_datas_do_contrato_sem_repetidas()
        {
            // The company 2 record shares Ana's PIS and CPF but its contract ends before the punch
            // day, and Joao is admitted after it, so only 101 can match.
            Banco.Funcionario(101, "ANA", 12011223344, 11122233344, 20200101);
            Banco.Funcionario(201, "ANA OUTRA EMPRESA", 12011223344, 11122233344, 20100101, 20191231, empresa: 2);
            Banco.Funcionario(102, "JOAO", 12055667788, 0, 20270101);
            var repositorio = new MarcacaoRepository(new LogService(new LogRepository(), new ConfiguracaoConexaoRepository()));
            Marcacao Batida(long nsr, long funcionario, int hora) => new Marcacao { Nsr = nsr, Funcionario = funcionario, DataHoraBatida = new DateTime(2026, 12, 1, hora, 0, 0) };

            // The expectations keep only NSR 1 at 8h (by PIS) and NSR 2 at 12h (by CPF). The
            // second NSR 1, NSR 4 at NSR 1's hour, and Joao's punch are not stored.
            await repositorio.SalvarMarcacoes(new List<Marcacao>
            {
                Batida(1, 12011223344, 8), Batida(2, 11122233344, 12), Batida(3, 12055667788, 8),
                Batida(1, 12011223344, 9), Batida(4, 12011223344, 8)
            }, Configuracao());

            Assert.Equal(2, repositorio.UltimasInseridas);
            // The stored rows carry employee 101, company 1, clock 1 and serial 1001 from the
            // configuration.
            Assert.Equal(2L, Banco.Valor("SELECT COUNT(*) FROM APO216 WHERE MCO_COD_FUN = 101 AND MCO_COD_EMP = 1 AND MCO_COD_REL = 1 AND MCO_NUM_FAB_REP = 1001"));
            Assert.Equal(0L, Banco.Valor("SELECT COUNT(*) FROM APO216 WHERE MCO_COD_FUN <> 101"));
            Assert.Equal(2L, (await repositorio.BuscarUltimaMarcacaoDoColetorAsync(1)).Nsr);
            Assert.Equal(new DateTime(2026, 12, 1, 8, 0, 0), (await repositorio.BuscarPorNsrAsync(1, 1)).DataHoraBatida);
        }

        [Fact]
        public async Task Innerface_numera_marcacoes_de_funcionario_de_outra_empresa_pelo_relogio()
        {
            // Ana is in company 2 while the configuration is company 1, and the punches carry no
            // NSR; with the InnerFace model both are still stored and numbered 1 and 2.
            Banco.Funcionario(101, "ANA", 12011223344, 0, 20200101, empresa: 2);
            var repositorio = new MarcacaoRepository(new LogService(new LogRepository(), new ConfiguracaoConexaoRepository()));
            Marcacao Batida(int hora) => new Marcacao { Funcionario = 12011223344, DataHoraBatida = new DateTime(2026, 12, 1, hora, 0, 0) };

            await repositorio.SalvarMarcacoes(new List<Marcacao> { Batida(8), Batida(12) }, Configuracao(modelo: "InnerFace"));

            Assert.Equal(2, repositorio.UltimasInseridas);
            Assert.Equal(2L, (await repositorio.BuscarUltimaMarcacaoDoColetorAsync(1)).Nsr);
        }

        [Fact]
        public async Task Log_e_status_do_relogio_um_status_por_tipo()
        {
            await new LogRepository().Salvar(7, "Conectando");
            var status = new StatusRepository();
            // Two saves for the same clock and status type leave one row, holding the later status
            // 2.
            await status.Salvar(7, 4, 1, "Coletando");
            await status.Salvar(7, 4, 2, "Gravadas 3 marcações");

            Assert.Equal("Conectando", Banco.Valor("SELECT LOG_CONTEUDO FROM APO905 WHERE LOG_COD_REP = 7"));
            Assert.Equal(1L, Banco.Valor("SELECT COUNT(*) FROM APO906 WHERE SRE_COD_REP = 7"));
            Assert.Equal(2, Banco.Valor("SELECT SRE_STA_SRE FROM APO906 WHERE SRE_COD_REP = 7 AND SRE_TPO_SRE = 4"));
        }

        [Fact]
        public async Task Versao_licenca_equipamento_e_foto()
        {
            // The version text 17.05.1 is expected back as the number 17.0501.
            Banco.Executar("INSERT INTO APO900 (VER_DT_VERSAO, VER_NUM_VERSAO) VALUES (@p0, @p1)", 20240101, "17.05.1");
            Banco.Executar("INSERT INTO APO902 (PER_NUM_SER, PER_CNPJ) VALUES (@p0, @p1)", 4321, 12345678000199L);
            Banco.Relogio(5, "ControlId", "iDFace", "127.0.0.15", nsr: 77);
            Banco.Executar("INSERT INTO FOL261 (FFN_COD_EMP, FFN_COD_EST, FFN_COD_FUN, FFN_LOC_FOTO) VALUES (1, 1, 101, @p0)", "/fotos/101.jpg");

            Assert.Equal(17.0501M, (await new VersaoRepository().RetornarVersaoAtual()).VersaoAtual);
            Assert.Equal(4321M, new LicencaRepository().RetornarNumeroSerie().NumeroSerie);
            var equipamento = new EquipamentoRepository().RetornarPorId(5);
            // Clock 5 is expected with serial text 1005 and its seeded NSR 77; an id or serial
            // with no row gives null.
            Assert.Equal(("iDFace", 77L, "1005"), (equipamento.Modelo, equipamento.Nsr, equipamento.NumeroSerie));
            Assert.Null(new EquipamentoRepository().RetornarPorId(6));
            Assert.Null(new EquipamentoRepository().RetornarPorNumeroFabricacao("9999"));
            Assert.Equal("/fotos/101.jpg", new FuncionarioFotoRepository().RetornarFotoFuncionario(1, 1, 101).Single().CaminhoFoto);
            Assert.Empty(new FuncionarioFotoRepository().RetornarFotoFuncionario(1, 1, 102));
        }

        [Fact]
        public async Task Contador_de_nsr_comeca_em_um_e_avanca()
        {
            var repositorio = new EstabelecimentoRepRepository();

            // With no counter row the result is 1 and false; once a row with NSR 1 is added, it
            // becomes 2 and true.
            Assert.Equal((1L, false), await repositorio.GerarNSR(1, 9));
            repositorio.Adicionar(new EstabelecimentoRep { EmpresaId = 1, CodigoRep = 9, Nsr = 1 }, false);
            Assert.Equal((2L, true), await repositorio.GerarNSR(1, 9));
            // After adding with true, the stored counter for clock 9 reads 2.
            repositorio.Adicionar(new EstabelecimentoRep { EmpresaId = 1, CodigoRep = 9, Nsr = 2 }, true);
            Assert.Equal(2L, Banco.Valor("SELECT ERE_NUM_NSR FROM APO106 WHERE ERE_COD_REL = 9"));
        }

        [Fact]
        public async Task Integracao_chama_o_apoinrep()
        {
            // Deleting the file first means its text can only come from this call, made on a
            // repository built with no log service.
            File.Delete(Banco.ArquivoApoinrep);

            Assert.True(await new MarcacaoRepository(null).IntegrarMarcacoes());
            Assert.Contains("APOINREP path=/tmp log=S", File.ReadAllText(Banco.ArquivoApoinrep));
        }
    }
}
