/*
 * The service side listens, and the simulated clock, a ClienteInnerFace, dials in over a WebSocket
 * at /pub/chat on the same port. The constructor seeds the clock file with user ANTIGO (id 999)
 * and five punches with NSR 0, alternating PIS 111 and 222 at hours 8 to 12, and then starts the
 * client. The single test syncs users with a Base64 photo and a deletion, collects punches by
 * date, lists users and closes the connection. It then checks both the returned values and the
 * clock file.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Dalririo.Ponto.Rep.Connection.Connection;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Domain.Enum;
using RelogioInnerFace;
using SdkRelogios;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// TopData InnerFace clocks through RetornaConexao: the stand-in clock connects to the service
    /// and pushes a punch before each answer.
    /// </summary>
    public class ConexaoInnerFaceTests : IDisposable
    {
        /// <summary>
        /// One port serves both the client URL and the configuration's Porta, so both sides meet.
        /// </summary>
        private readonly int _porta = Servico.PortaLivre();
        private readonly ClienteInnerFace _relogio;

        public ConexaoInnerFaceTests()
        {
            Relogios.Preparar();
            // i runs from 0 to 4: even values give PIS 111 and odd values give 222, at hours 8 +
            // i.
            Relogios.Gravar("innerface", new RelogioSimulado
            {
                Usuarios = { new UsuarioRelogio { Id = 999, Pis = "999", Nome = "ANTIGO" } },
                Registros = Enumerable.Range(0, 5).Select(i => Relogios.Registro(0, i % 2 == 0 ? "111" : "222", 8 + i)).ToList()
            });
            _relogio = new ClienteInnerFace($"ws://127.0.0.1:{_porta}/pub/chat", Path.Combine(Relogios.Pasta, "innerface.json"), 2, aoVivo: true);
            _relogio.Iniciar();
        }

        public void Dispose() => _relogio.Parar();

        [Fact]
        public void Funcionarios_com_foto_exclusao_e_marcacoes_de_todas_as_paginas()
        {
            // Nsr = 7 is what the date-based collection hands back as its second value.
            var configuracao = new ConfiguracaoConexao
            {
                Codigo = 1, NumeroSerie = 1001, Nsr = 7,
                Relogio = { Fabricante = "TopData", Modelo = "InnerFace" },
                Conexao = { Ip = "127.0.0.1", Porta = _porta },
                Envios = { ExcluiFuncionario = true }
            };
            var conexao = GerenciamentoConexao.RetornaConexao(configuracao);

            Assert.True(conexao.ConectarRep());
            var funcionarios = conexao.SincronizarFuncionarios(new List<Funcionario>
            {
                new Funcionario { Nome = "ANA", Pis = 111, Matricula = 101, Tipo = 'I', FotoImage64 = "AQID" },
                new Funcionario { Nome = "ANTIGO", Pis = 999, Tipo = 'E' }
            }, configuracao);
            // DateTime.MinValue asks for every punch; all five come back in clock order, across
            // every page the clock sends.
            var (marcacoes, nsr) = conexao.ColetarMarcacoes(DateTime.MinValue, configuracao);
            // A date after the last punch returns an empty list.
            var depoisDaUltima = conexao.ColetarMarcacoes(new DateTime(2026, 12, 2), configuracao).Item1;
            var usuarios = conexao.RetornarFuncionarios();
            Assert.True(conexao.FinalizarConexao());

            Assert.All(funcionarios, f => Assert.True(f.Enviado));
            var relogio = Relogios.Ler("innerface");
            // The user id on the clock equals the PIS 111, and the photo is stored under that same
            // id.
            Assert.Equal(new long[] { 111 }, relogio.Usuarios.Select(u => u.Id));
            Assert.Equal("AQID", relogio.Imagens[111]);
            Assert.Equal(new long[] { 111 }, usuarios.Select(u => u.Pis));
            Assert.Equal(new long[] { 111, 222, 111, 222, 111 }, marcacoes.Select(m => m.Funcionario));
            Assert.All(marcacoes, m => Assert.Equal(OrigemBatida.BiometriaFacial, m.OrigemBatida));
            // The fifth punch is at hour 8 + 4 = 12.
            Assert.Equal((new DateTime(2026, 12, 1, 12, 0, 0), 7L), (marcacoes[4].DataHoraBatida.Value, nsr));
            Assert.Empty(depoisDaUltima);
        }
    }
}
