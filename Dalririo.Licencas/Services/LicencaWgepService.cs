/*
 * Wraps the licence API's Wgep endpoints: looking up a licence by secondary key and company
 * number, and registering one. Both methods share the injected HttpClient and build their URI from
 * Urls.BaseUrl. A non-success HTTP status becomes a failed Result carrying the status code;
 * otherwise the method returns whatever Result the response body deserializes to.
 */
using Dalririo.Licencas.Dto;
using Dalririo.Licencas.Dto.Commands;
using Dalririo.Licencas.Dto.ViewModels;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Text;
using System.Threading.Tasks;

namespace Dalririo.Licencas.Services
{
	public class LicencaWgepService
    {
        private readonly HttpClient _client;

        public LicencaWgepService(HttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Buscar a licença pela chave secundária
        /// </summary>
        /// <param name="chave">Chave secundaria</param>
        /// <param name="numeroInscricao">Número para identificar qual empresa deseja verificar o registro</param>
        public async Task<Result<LicencaWgepVM>> BuscarLicencaAsync(string chave, long numeroInscricao)
        {
            // Nothing is validated here: chave and numeroInscricao go into the query string as
            // given, so an empty chave still produces a request.
            var uri = $"{Urls.BaseUrl}/Wgep?chave={chave}&numeroInscricao={numeroInscricao}";

            using (var response = await _client.GetAsync(uri))
            {
                if (!response.IsSuccessStatusCode)
                    return Result<LicencaWgepVM>.Fail($"Erro na requisição ({response.StatusCode})");

                var resultado = await response.Content.ReadAsAsync<Result<LicencaWgepVM>>();
                return resultado;
            }
        }

        public async Task<Result<LicencaWgepVM>> RegistrarLicencaAsync(int numeroSerie, long numeroInscricao, string chave)
        {
            // Only zero is rejected; numeroInscricao and chave are sent without any local check.
            if (numeroSerie == 0)
                return Result<LicencaWgepVM>.Fail("Número de série é obrigatório");

            var uri = $"{Urls.BaseUrl}/Wgep";

            var command = new RegistrarLicencaWgepCommand
            {
                NumeroSerie = numeroSerie,
                NumeroInscricao = numeroInscricao,
                Chave = chave
            };

            // Unlike the lookup, the registration data travels as a JSON body in the PUT rather
            // than in the query string.
            var content = new StringContent(JsonConvert.SerializeObject(command), Encoding.UTF8, "application/json");
            using (var response = await _client.PutAsync(uri, content))
            {
                if (!response.IsSuccessStatusCode)
                    return Result<LicencaWgepVM>.Fail($"Erro na requisição ({response.StatusCode})");

                var resultado = await response.Content.ReadAsAsync<Result<LicencaWgepVM>>();
                return resultado;
            }
        }
    }
}
