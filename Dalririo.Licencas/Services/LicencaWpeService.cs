/*
 * Talks to the licence API's Wpe and InscricaoAdicional endpoints: fetching a Wpe licence by
 * company number, registering one with user credentials, and listing additional registrations for
 * a serial number. Each method checks its numbers locally, then calls through the shared
 * HttpClient with a URI built on Urls.BaseUrl. None checks the HTTP status: the body is
 * deserialized whatever the status. A failed Result carrying the status code is returned only when
 * that deserialization throws.
 */
using Dalririo.Licencas.Dto;
using Dalririo.Licencas.Dto.Commands;
using Dalririo.Licencas.Dto.ViewModels;
using Newtonsoft.Json;
using System;
using System.Collections.Generic;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Dalririo.Licencas.Services
{
	public class LicencaWpeService
    {
        private readonly HttpClient _client;

        public LicencaWpeService(HttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Buscar a licença WPE pelo número de incrição 
        /// </summary>
        /// <param name="numeroInscricao">Este deve ser o número de inscrição do WPE desejado</param>
        /// <param name="numeroSerie">(Opcional) O número de serie do USB ou número de série do GEP, caso não enviado retornar a primeira licença mais recente</param>
        public async Task<Result<LicencaWpeVM>> BuscarLicencaAsync(long numeroInscricao, int numeroSerie = 0)
        {
            if (numeroInscricao == 0)
                return Result<LicencaWpeVM>.Fail("Número de inscrição é obrigatório");

            var uri = $"{Urls.BaseUrl}/Wpe/{numeroInscricao}";
            // Only positive serials are appended; for example, numeroInscricao 123 with
            // numeroSerie 0 or -5 requests .../Wpe/123 with no query.
            if (numeroSerie > 0)
                uri += $"?numeroSerie={numeroSerie}";

            using (var response = await _client.GetAsync(uri))
            {
                // An error response whose body still parses as a Result is returned as is;
                // exceptions from GetAsync itself fall outside this try and propagate to the
                // caller.
                try
                {
                    var resultado = await response.Content.ReadAsAsync<Result<LicencaWpeVM>>();
                    return resultado;
                }
                catch
                {
                    return Result<LicencaWpeVM>.Fail($"Erro na requisição ({response.StatusCode})");
                }
            }
        }

        /// <summary>
        /// Registrar uma licença para WPE
        /// </summary>
        /// <param name="numeroSerie">Número de série do dispositivo USB</param>
        /// <param name="numeroInscricao">Número para identificar qual empresa deseja verificar o registro</param>
        public async Task<Result> RegistrarLicencaAsync(int numeroSerie, long numeroInscricao, string emailUsuario, string senhaUsuario)
        {
            // Inscrição is checked first, so when both numbers are zero the caller sees the
            // inscrição message.
            if (numeroInscricao == 0)
                return Result.Fail("Número de inscrição é obrigatório");

            if (numeroSerie == 0)
                return Result.Fail("Número de série é obrigatório");

            var uri = $"{Urls.BaseUrl}/Wpe";

            // Email and password are not validated; they are nested under Usuario in the JSON
            // body.
            var command = new RegistrarLicencaWpeCommand
            {
                NumeroSerie = numeroSerie,
                NumeroInscricao = numeroInscricao,
                Usuario = new UsuarioCommand
                {
                    Email = emailUsuario,
                    Senha = senhaUsuario
                }
            };

            var content = new StringContent(JsonConvert.SerializeObject(command), Encoding.UTF8, "application/json");
            using (var response = await _client.PutAsync(uri, content))
            {
                try
                {
                    var resultado = await response.Content.ReadAsAsync<Result>();
                    return resultado;
                }
                catch
                {
                    return Result.Fail($"Erro na requisição ({response.StatusCode})");
                }
            }
        }

        /// <summary>
        /// Handles status the same way as BuscarLicencaAsync: the body is parsed regardless of
        /// status.
        /// </summary>
        public async Task<Result<List<InscricaoAdicionalVM>>> BuscarAdicionaisAsync(int numeroSerie)
        {
            // The length test counts the minus sign: 999999 passes, 1234567 fails, -99999 passes
            // and -123456 fails.
            if (numeroSerie == 0 || numeroSerie.ToString().Length > 6)
                return Result<List<InscricaoAdicionalVM>>.Fail($"Número de série esta incorreto!");

            var uri = $"{Urls.BaseUrl}/InscricaoAdicional/{numeroSerie}";

            using (var response = await _client.GetAsync(uri))
            {
                try
                {
                    var resultado = await response.Content.ReadAsAsync<Result<List<InscricaoAdicionalVM>>>();
                    return resultado;
                }
                catch
                {
                    return Result<List<InscricaoAdicionalVM>>.Fail($"Erro na requisição ({response.StatusCode})");
                }
            }
        }

    }
}
