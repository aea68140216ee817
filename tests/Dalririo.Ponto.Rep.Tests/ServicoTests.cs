/*
 * Runs the built service as a separate process against the test database and JSON-backed simulated
 * clocks. It then checks the clock files, database tables, text log, integration marker file and
 * an SMTP listener. Before each test the constructor resets settings, database and clock files and
 * seeds a company, two employees and three clock files. Henry and iDFace clocks are served by
 * in-process servers over the same files, started before and stopped after the run.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Threading;
using RelogioHenry;
using SdkRelogios;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// The service as it starts: Main with an argument runs one cycle (Rep.Test), mono-service runs
    /// it until SIGTERM.
    /// </summary>
    public class ServicoTests
    {
        /// <summary>
        /// Every test shares these settings, with sending of time, company and employees on; extra
        /// key=value entries are appended after them.
        /// </summary>
        private static void Configurar(params string[] extras)
            => Banco.Configurar(new[] { "EnviarDataHora=true", "EnviarEmpresa=true", "EnviarFuncionarios=true", "TempoServico=5" }.Concat(extras).ToArray());

        public ServicoTests()
        {
            Configurar();
            Banco.Limpar();
            Relogios.Preparar();
            File.Delete(Banco.ArquivoApoinrep);
            Banco.Empresa("01;02;");
            Banco.Funcionario(101, "ANA MARIA", 12011223344, 11122233344, 20200101, coletores: "01");
            Banco.Funcionario(102, "JOAO", 12055667788, 55566677788, 20200101, coletores: "01");
            for (var final = 1; final <= 3; final++)
                Relogios.Gravar("127.0.0.1" + final, new RelogioSimulado
                {
                    Usuario = "admin",
                    Senha = "1234",
                    Registros = { Relogios.Registro(1, "12011223344", 6 + 2 * final), Relogios.Registro(2, "55566677788", 7 + 2 * final) }
                });
        }

        [Fact]
        public void Ciclo_envia_hora_empresa_funcionarios_e_coleta_marcacoes()
        {
            // Only clock 1 has logging on, so APO905 should hold rows for it and none for clock 2.
            Banco.Relogio(1, "TopData", "InnerRepPlus", "127.0.0.11", gravarLog: 'S');
            Banco.Relogio(2, "TopData", "InnerRepPlus", "127.0.0.12");

            var log = Servico.Executar();

            Assert.Contains("Rotinas finalizadas", log);
            var relogio = Relogios.Ler("127.0.0.11");
            Assert.NotNull(relogio.DataHora);
            Assert.Equal("EMPRESA EXEMPLO LTDA", relogio.Empregador.RazaoSocial);
            Assert.Equal(new[] { "12011223344", "12055667788" }, relogio.Usuarios.Select(u => u.Pis).OrderBy(p => p));
            Assert.Equal(2L, Banco.Valor("SELECT COUNT(*) FROM APO216 WHERE MCO_COD_REL = 1"));
            // NSR 2 carries Joao's CPF, so it must be stored as employee 102; the clock's saved
            // NSR becomes 3 after reading NSRs 1 and 2.
            Assert.Equal(102M, Banco.Valor("SELECT MCO_COD_FUN FROM APO216 WHERE MCO_COD_REL = 1 AND MCO_NUM_NSR = 2"));
            Assert.Equal(3M, Banco.Valor("SELECT REL_NUM_NSR FROM APO001 WHERE REL_COD_REL = 1"));
            Assert.NotEqual(0L, Banco.Valor("SELECT COUNT(*) FROM APO905 WHERE LOG_COD_REP = 1"));
            Assert.Equal(0L, Banco.Valor("SELECT COUNT(*) FROM APO905 WHERE LOG_COD_REP = 2"));
            Assert.Equal(6L, Banco.Valor("SELECT COUNT(*) FROM APO906 WHERE SRE_COD_REP = 1"));
            Assert.Equal(true, Banco.Valor("SELECT ARE_STATUS_ENV FROM APOREE"));
            Assert.Contains("APOINREP", File.ReadAllText(Banco.ArquivoApoinrep));
        }

        [Fact]
        public void Ciclo_com_relogios_controlid_idclass_e_idx()
        {
            Banco.Relogio(1, "ControlId", "IdClass", "127.0.0.11");
            Banco.Relogio(2, "ControlId", "IdX", "127.0.0.12");

            ConferirCicloDosDoisRelogios();
        }

        [Fact]
        public void Ciclo_com_relogios_henry_hexa_e_prisma()
        {
            // Only the Hexa server gets the file's user and password; both pick their own port
            // with 0, read back through Porta for the clock rows.
            var hexa = new ServidorHenry(Path.Combine(Relogios.Pasta, "127.0.0.11.json"), "admin", "1234");
            var prisma = new ServidorHenry(Path.Combine(Relogios.Pasta, "127.0.0.12.json"));
            hexa.Iniciar(0);
            prisma.Iniciar(0);
            Banco.Relogio(1, "Henry", "Hexa", "127.0.0.1", porta: hexa.Porta);
            Banco.Relogio(2, "Henry", "Prisma", "127.0.0.1", porta: prisma.Porta);

            // The finally block stops both servers even when an assertion fails.
            try
            {
                ConferirCicloDosDoisRelogios();
            }
            finally
            {
                hexa.Parar();
                prisma.Parar();
            }
        }

        [Fact]
        public void Ciclo_com_relogio_idface()
        {
            // A free port is taken first because the iDFace server is given a port rather than
            // choosing one.
            var porta = Servico.PortaLivre();
            var idface = new RelogioIdFace.ServidorIdFace(porta, Path.Combine(Relogios.Pasta, "127.0.0.11.json"), "admin", "1234");
            idface.Iniciar();
            Banco.Relogio(1, "ControlId", "iDFace", "127.0.0.1", porta: porta);

            try
            {
                Servico.Executar();
            }
            finally
            {
                idface.Parar();
            }

            var relogio = Relogios.Ler("127.0.0.11");
            Assert.Equal(new[] { "12011223344", "12055667788" }, relogio.Usuarios.Select(u => u.Pis).OrderBy(p => p));
            Assert.NotNull(relogio.DataHora);
            Assert.Equal(2L, Banco.Valor("SELECT COUNT(*) FROM APO216 WHERE MCO_COD_REL = 1"));
            Assert.Equal(3M, Banco.Valor("SELECT REL_NUM_NSR FROM APO001 WHERE REL_COD_REL = 1"));
        }

        /// <summary>
        /// Clocks 1 and 2 (data files 127.0.0.11 and .12) get the company and both employees, and
        /// their punches are collected.
        /// </summary>
        private static void ConferirCicloDosDoisRelogios()
        {
            // Both employees also get a link with 02. Each clock is then expected to hold the
            // company and both users, store its two punches and save NSR 3.
            Banco.Vinculo(101, "ANA MARIA", 12011223344, "02");
            Banco.Vinculo(102, "JOAO", 12055667788, "02");

            Servico.Executar();

            foreach (var (codigo, ip) in new[] { (1, "127.0.0.11"), (2, "127.0.0.12") })
            {
                var relogio = Relogios.Ler(ip);
                Assert.Equal(("EMPRESA EXEMPLO LTDA", 2), (relogio.Empregador.RazaoSocial, relogio.Usuarios.Count));
                Assert.Equal(2L, Banco.Valor("SELECT COUNT(*) FROM APO216 WHERE MCO_COD_REL = @p0", codigo));
                Assert.Equal(3M, Banco.Valor("SELECT REL_NUM_NSR FROM APO001 WHERE REL_COD_REL = @p0", codigo));
            }
        }

        [Fact]
        public void Lista_de_ips_limita_o_ciclo_e_fabricante_sem_conexao_e_pulado()
        {
            // Only .11 and .12 are listed, so clock 3's file keeps a null time, and the Telematica
            // clock 1 is logged as unreachable without stopping clock 2.
            Configurar("ExecutarListaIp=127.0.0.11;127.0.0.12");
            Banco.Relogio(1, "Telematica", "Rep", "127.0.0.11");
            Banco.Relogio(2, "TopData", "InnerRepPlus", "127.0.0.12");
            Banco.Relogio(3, "TopData", "InnerRepPlus", "127.0.0.13");

            var log = Servico.Executar();

            Assert.Contains("Sem conexão com relógio 1", log);
            Assert.NotNull(Relogios.Ler("127.0.0.12").DataHora);
            Assert.Null(Relogios.Ler("127.0.0.13").DataHora);
        }

        [Fact]
        public void Innerface_sem_token_e_bloqueado_e_o_proximo_relogio_segue()
        {
            // The blocked InnerFace clock 1 must not keep the cycle from reaching clock 2.
            Banco.Relogio(1, "TopData", "InnerFace", "127.0.0.11");
            Banco.Relogio(2, "TopData", "InnerRepPlus", "127.0.0.12");

            var log = Servico.Executar();

            Assert.Contains("REP: 1 - Execução bloqueada. Equipamentos TopData InnerFace só podem ser utilizados em ambiente SaaS.", log);
            Assert.NotNull(Relogios.Ler("127.0.0.12").DataHora);
        }

        [Fact]
        public void Versao_anterior_a_17_02_nao_executa_ciclo()
        {
            // Version 17.01 is below 17.02, so the log must show the refusal and never enter the
            // routine.
            Banco.Executar("UPDATE APO900 SET VER_NUM_VERSAO = @p0", "17.01");
            Banco.Relogio(1, "TopData", "InnerRepPlus", "127.0.0.11");

            var log = Servico.Executar();

            Assert.Contains("só pode ser executada em instalações do DALRIRIO Ponto à partir da versão 17.02", log);
            Assert.DoesNotContain("Entrou na rotina", log);
        }

        [Fact]
        public void Sigterm_para_o_servico_e_envia_o_aviso()
        {
            var (porta, smtp) = Servico.OuvirSmtp();
            // These settings point the service's mail at the local listener, where the notice on
            // stop is expected.
            Configurar("SmtpHost=127.0.0.1", "SmtpPorta=" + porta, "EmailDe=rep@localhost", "EmailPara=suporte@localhost");
            // mono-service takes its lock file through -l; deleting it first keeps a stale lock
            // from blocking the start.
            var trava = Path.Combine(Path.GetTempPath(), "rep-teste.lock");
            File.Delete(trava);

            using var servico = Servico.Iniciar("mono-service", $"--debug -l:{trava} Dalririo.Ponto.Rep.Service.exe");
            // Polls once a second for up to 60 seconds until the log shows a finished cycle, Saiu
            // da rotina, before sending SIGTERM.
            for (var espera = 0; espera < 60 && !(File.Exists(Servico.Log) && File.ReadAllText(Servico.Log).Contains("Saiu da rotina")); espera++)
                Thread.Sleep(1000);
            Process.Start("kill", "-TERM " + servico.Id).WaitForExit();

            // The process must end within 60 s and the SMTP session finish within 10 s, with a
            // UTF-8 encoded subject and the configured recipient.
            Assert.True(servico.WaitForExit(60000));
            Assert.True(smtp.Wait(10000));
            Assert.Contains("Subject: =?utf-8?", smtp.Result);
            Assert.Contains("RCPT TO:<suporte@localhost>", smtp.Result);
        }
    }
}
