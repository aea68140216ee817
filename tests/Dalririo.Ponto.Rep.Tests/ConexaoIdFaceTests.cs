/*
 * Runs the iDFace connection over HTTP against a ServidorIdFace that the constructor starts on a
 * port from Servico.PortaLivre, serving the "idface" file and accepting admin/admin. Tests cover a
 * refused login, whose text RepControlIdFace.UltimaMensagem returns, creating, renaming and
 * deleting users with a photo, and collecting punches after a restart that drops the session. The
 * port is fixed per test instance, so a restarted server comes back on the address the
 * configuration already holds. Dispose stops whichever server instance is current.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Connection;
using Dalririo.Ponto.Rep.Connection.Rep;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using RelogioIdFace;
using SdkRelogios;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// ControlId iDFace clocks through RetornaConexao against the HTTP stand-in.
    /// </summary>
    public class ConexaoIdFaceTests : IDisposable
    {
        /// <summary>
        /// Not readonly, because the last test replaces the server with a new instance.
        /// </summary>
        private ServidorIdFace _servidor;
        /// <summary>
        /// Shared by the server and every configuration built in this instance.
        /// </summary>
        private readonly int _porta = Servico.PortaLivre();

        public ConexaoIdFaceTests()
        {
            Relogios.Preparar();
            // Seeds user ANTIGO with Id 1 and PIS 999, and NSRs 1 to 3 for PIS 111, 222 and 111.
            Relogios.Gravar("idface", new RelogioSimulado
            {
                Usuarios = { new UsuarioRelogio { Id = 1, Nome = "ANTIGO", Pis = "999" } },
                Registros = { Relogios.Registro(1, "111", 8), Relogios.Registro(2, "222", 9), Relogios.Registro(3, "111", 12) }
            });
            _servidor = new ServidorIdFace(_porta, Path.Combine(Relogios.Pasta, "idface.json"), "admin", "admin");
            _servidor.Iniciar();
        }

        public void Dispose() => _servidor.Parar();

        /// <summary>
        /// Only the password varies; the default matches what the server accepts.
        /// </summary>
        private ConfiguracaoConexao Configuracao(string senha = "admin") => new ConfiguracaoConexao
        {
            Codigo = 1,
            NumeroSerie = 1001,
            Relogio = { Fabricante = "ControlId", Modelo = "iDFace" },
            Conexao = { Ip = "127.0.0.1", Porta = _porta, Usuario = "admin", Senha = senha },
            Envios = { ExcluiFuncionario = true }
        };

        [Fact]
        public void Login_com_senha_errada_recusado_com_a_mensagem_do_relogio()
        {
            var configuracao = Configuracao("errada");

            Assert.False(GerenciamentoConexao.RetornaConexao(configuracao).ConectarRep());
            // A fresh RepControlIdFace reads the last message the clock returned for this address
            // and port.
            Assert.Equal("Usuário ou senha inválidos", new RepControlIdFace(configuracao).UltimaMensagem("127.0.0.1", _porta).Mensagem);
        }

        [Fact]
        public void Usuario_criado_com_foto_alterado_e_apagado_pelo_registro()
        {
            var foto = Path.Combine(Relogios.Pasta, "ana.jpg");
            // A three-byte file is used as the photo.
            File.WriteAllBytes(foto, new byte[] { 1, 2, 3 });
            var configuracao = Configuracao();
            var conexao = GerenciamentoConexao.RetornaConexao(configuracao);
            Assert.True(conexao.ConectarRep());

            conexao.SincronizarFuncionarios(new List<Funcionario> { new Funcionario { Nome = "ANA", Pis = 111, Tipo = 'I', LocalFoto = foto } }, configuracao);
            // The second call uses the same PIS without a photo, so it renames the user ANA to ANA
            // MARIA instead of adding a second user.
            conexao.SincronizarFuncionarios(new List<Funcionario> { new Funcionario { Nome = "ANA MARIA", Pis = 111, Tipo = 'I' } }, configuracao);
            var relogio = Relogios.Ler("idface");
            Assert.Equal(new[] { ("999", "ANTIGO"), ("111", "ANA MARIA") }, relogio.Usuarios.Select(u => (u.Pis, u.Nome)));
            // The photo is stored under key 2, the id after the seeded user 1, as the Base64 text
            // of the three bytes; the later sync without a photo left it in place.
            Assert.Equal("AQID", relogio.Imagens[2]);

            // ANTIGO with type 'E' is deleted because ExcluiFuncionario is set.
            var excluidos = conexao.SincronizarFuncionarios(new List<Funcionario> { new Funcionario { Nome = "ANTIGO", Pis = 999, Tipo = 'E' } }, configuracao);
            Assert.True(excluidos[0].Enviado);
            // Ordering by the Id property is sent as the field name "id".
            Assert.Equal(new[] { "id" }, new Connection.Rep.iDFace.Envio.Usuario().AdicionarOrdenacao(p => p.Id).Order);
            Assert.Equal(new long[] { 111 }, conexao.RetornarFuncionarios().Select(f => f.Pis));
        }

        [Fact]
        public void Marcacoes_do_nsr_pedido_com_o_proximo_e_hora_enviada()
        {
            var configuracao = Configuracao();
            var conexao = GerenciamentoConexao.RetornaConexao(configuracao);
            conexao.ConectarRep();
            // The clock restarts and no longer knows the session: the next call logs in again.
            _servidor.Parar();
            // Same port and file, so the existing connection targets the new instance, which has
            // no session from the earlier login.
            _servidor = new ServidorIdFace(_porta, Path.Combine(Relogios.Pasta, "idface.json"), "admin", "admin");
            _servidor.Iniciar();

            var (marcacoes, proximo) = conexao.ColetarMarcacoes(2, configuracao);

            Assert.Equal(new long[] { 2, 3 }, marcacoes.Select(m => m.Nsr));
            // The first collected punch, NSR 2, belongs to PIS 222, and the next NSR is 3 + 1 = 4.
            Assert.Equal((222L, 4L), (marcacoes[0].Funcionario, proximo));
            Assert.Equal(StatusEnvioRep.Enviado, conexao.AtualizarRelogio(configuracao));
            Assert.NotNull(Relogios.Ler("idface").DataHora);
            // The returned serial is "1", not the configuration's NumeroSerie 1001.
            Assert.Equal("1", conexao.RetornarNumeroSerie());
        }
    }
}
