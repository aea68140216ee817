/*
 * Fetches system version information for a solution type, optionally narrowed by a vertical, from
 * the licence API's VersaoSistema endpoint.
 */
using Dalririo.Licencas.Dto;
using Dalririo.Licencas.Dto.ViewModels;
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Dalririo.Licencas.Services
{
    public class VersaoSistemaService
    {
        private readonly HttpClient _client;
        public VersaoSistemaService(HttpClient client)
        {
            _client = client;
        }

        public async Task<Result<VersaoSistemaVM>> BuscarVersaoAsync( string tipoSolucao,string vertical ="")
        {
            var uri = $"{Urls.BaseUrl}/VersaoSistema/{tipoSolucao}";
            // A blank or whitespace vertical adds no query, so omitting it and passing " " produce
            // the same request.
            if(!string.IsNullOrWhiteSpace(vertical))
                uri+= $"?vertical={vertical}";

            using (var response = await _client.GetAsync(uri))
            {
                if (!response.IsSuccessStatusCode)
                    return Result<VersaoSistemaVM>.Fail($"Erro na requisição ({response.StatusCode})");

                // Reads the body as text and deserializes it into Result<VersaoSistemaVM> with
                // Newtonsoft, instead of using ReadAsAsync as the other services do.
                var resultado = await response.Content.ReadAsStringAsync();
                return JsonConvert.DeserializeObject<Result<VersaoSistemaVM>>(resultado);
            }
        }
    }
}
