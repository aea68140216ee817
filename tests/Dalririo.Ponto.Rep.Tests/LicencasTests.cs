/*
 * Runs the Dalririo.Licencas services over one HttpClient against a ServidorLicencas.Servidor on a
 * free port, which reads its versions from versoes.json next to the test binaries. The constructor
 * points the static Urls.BaseUrl at that server, so every service built afterwards in the test
 * calls it. One test repoints the URL at port 1 to show that bad arguments fail before any request
 * is made. Every call returns a Result that is checked through IsValid, Message and Data.
 */
using System;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Threading.Tasks;
using Dalririo.Licencas;
using Dalririo.Licencas.Dto;
using Dalririo.Licencas.Dto.ViewModels;
using Dalririo.Licencas.Services;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// The licence library against the licence-server stand-in, which refuses every licence.
    /// </summary>
    public class LicencasTests : IDisposable
    {
        private readonly ServidorLicencas.Servidor _servidor;
        /// <summary>
        /// One client is shared by every service built in a test.
        /// </summary>
        private readonly HttpClient _cliente = new HttpClient();

        public LicencasTests()
        {
            var porta = Servico.PortaLivre();
            _servidor = new ServidorLicencas.Servidor(porta, Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "versoes.json"));
            _servidor.Iniciar();
            // Static, so it is set again in every test's constructor, and a test that changes it
            // affects only its own run.
            Urls.BaseUrl = $"http://127.0.0.1:{porta}/licenca";
        }

        public void Dispose() => _servidor.Parar();

        [Fact]
        public async Task Argumentos_invalidos_falham_sem_requisicao()
        {
            // No server from this test is on port 1, so the messages below come from the argument
            // checks.
            Urls.BaseUrl = "http://127.0.0.1:1/licenca";
            var wacesso = new LicencaWacessoService(_cliente);
            var wpe = new LicencaWpeService(_cliente);

            // A zero serial and a blank key are refused with Portuguese messages.
            Assert.Equal("Número de série é obrigatório", (await wacesso.BuscarLicencaAsync(0)).Message);
            Assert.Equal("Chave de registro é obrigatória", (await wacesso.RegistrarLicencaAsync(1, " ")).Message);
            Assert.Equal("Número de série é obrigatório", (await new LicencaWgepService(_cliente).RegistrarLicencaAsync(0, 1, "x")).Message);
            Assert.Equal("Número de inscrição é obrigatório", (await wpe.BuscarLicencaAsync(0)).Message);
            Assert.Equal("Número de série é obrigatório", (await wpe.RegistrarLicencaAsync(0, 1, "a", "b")).Message);
            // A nonzero serial can still be refused as incorrect.
            Assert.Equal("Número de série esta incorreto!", (await wpe.BuscarAdicionaisAsync(1234567)).Message);
        }

        [Fact]
        public async Task Busca_e_registro_recusados_pelo_servidor_dao_falha_com_o_status()
        {
            var busca = await new LicencaWgepService(_cliente).BuscarLicencaAsync("CHAVE", 12345678000199);
            var registro = await new LicencaWpeService(_cliente).RegistrarLicencaAsync(123456, 12345678000199, "a@b", "s");

            // The server refuses, and the message carries the HTTP status name, Forbidden.
            Assert.Equal((false, "Erro na requisição (Forbidden)"), (busca.IsValid, busca.Message));
            Assert.Equal((false, "Erro na requisição (Forbidden)"), (registro.IsValid, registro.Message));
            // The result is typed by its view model even when the call fails.
            Assert.IsType<Result<LicencaWgepVM>>(busca);
        }

        [Fact]
        public async Task Versao_do_sistema_lida_por_vertical()
        {
            var servico = new VersaoSistemaService(_cliente);

            var versao = await servico.BuscarVersaoAsync("WPE");
            // The second argument selects another entry, which has its own release.
            var industria = await servico.BuscarVersaoAsync("WPE", "industria");

            Assert.Equal((true, 17.05M, "17.05.1", new DateTime(2026, 11, 2)), (versao.IsValid, versao.Data.Versao, versao.Data.Release, versao.Data.DataLiberacao));
            Assert.Equal("17.04.3", industria.Data.Release);
            // An unknown product comes back invalid rather than throwing.
            Assert.False((await servico.BuscarVersaoAsync("XYZ")).IsValid);
        }

        [Fact]
        public void Versao_curta_da_licenca_e_normalizada_e_longa_mantida()
        {
            // A short version such as "8.1" becomes "81.00", a three-part version is kept, and
            // null JSON stays null.
            Assert.Equal("81.00", new LicencaWpeVM { Versao = "8.1" }.Versao);
            Assert.Equal("17.05.1", new LicencaWpeVM { Versao = "17.05.1" }.Versao);
            Assert.Null(Newtonsoft.Json.JsonConvert.DeserializeObject<LicencaWpeVM>("{\"Versao\":null}").Versao);
        }
    }
}
