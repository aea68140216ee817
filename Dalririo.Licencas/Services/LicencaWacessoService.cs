using Dalririo.Licencas.Dto;
using Dalririo.Licencas.Dto.Commands;
using Dalririo.Licencas.Dto.ViewModels;
using System;
using System.Net.Http;
using System.Net.Http.Headers;
using System.Threading.Tasks;

namespace Dalririo.Licencas.Services
{
    /// <summary>
    /// Wraps the Wacesso endpoints; the HttpClient is supplied by the caller and never disposed
    /// here.
    /// </summary>
    public class LicencaWacessoService
    {
        private readonly HttpClient _client;

        public LicencaWacessoService(HttpClient client)
        {
            _client = client;
        }

        /// <summary>
        /// Buscar a licença pelo número de série do dispositivo USB
        /// </summary>
        /// <param name="numeroSerie">Este o número de série do dispositivo USB, que pode ser recuperado pelo VolumeSerieServiceReader.cs</param>
        /// <param name="numeroInscricao"> (Opcional) Número para identificar qual empresa deseja verificar o registro</param>
        public async Task<Result<LicencaWacessoVM>> BuscarLicencaAsync(int numeroSerie, long? numeroInscricao = 0)
        {
            if (numeroSerie == 0)
                return Result<LicencaWacessoVM>.Fail("Número de série é obrigatório");

            var uri = $"{Urls.BaseUrl}/Wacesso/{numeroSerie}";
            // The default of 0 and a null value both skip the query string, because a null
            // comparison with > is false.
            if (numeroInscricao > 0)
                uri += $"?numeroInscricao={numeroInscricao}";

            // Non-success statuses return a Fail result without reading the body; only success
            // bodies are deserialized.
            using (var response = await _client.GetAsync(uri))
            {
                if (!response.IsSuccessStatusCode)
                    return Result<LicencaWacessoVM>.Fail($"Erro na requisição ({response.StatusCode})");

                // ReadAsAsync uses the formatting extensions, so the content type must be one of
                // the registered media formatters or it throws.
                var resultado = await response.Content.ReadAsAsync<Result<LicencaWacessoVM>>();
                return resultado;
            }
        }

        /// <summary>
        /// Registro de licença pelo número de série e chave
        /// </summary>
        /// <param name="numeroSerie">Este o número de série do dispositivo USB</param>
        /// <param name="chaveRegistro">Chave para habilitar uma licença, este valor é informado na mádia de instalação do Wecom</param>
        /// <param name="numeroInscricao">(Opcional) Número para identificar qual empresa deseja verificar o registro</param>
        public async Task<Result> RegistrarLicencaAsync(int numeroSerie, string chaveRegistro, long? numeroInscricao = 0)
        {
            if (numeroSerie == 0)
                return Result.Fail("Número de série é obrigatório");

            if (string.IsNullOrWhiteSpace(chaveRegistro))
                return Result.Fail("Chave de registro é obrigatória");

            var uri = $"{Urls.BaseUrl}/Wacesso/{numeroSerie}";
            // Only exactly 0 omits numeroInscricao; a null value is not equal to 0 and produces
            // "numeroInscricao=&chaveRegistro=...".
            if (numeroInscricao == 0)
                uri += $"?chaveRegistro={chaveRegistro}";
            else
                uri += $"?numeroInscricao={numeroInscricao}&chaveRegistro={chaveRegistro}";

            // The PUT carries no body; every argument travels in the URI.
            using (var response = await _client.PutAsync(uri, null))
            {
                if (!response.IsSuccessStatusCode)
                    return Result.Fail($"Erro na requisição ({response.StatusCode})");

                var resultado = await response.Content.ReadAsAsync<Result>();
                return resultado;
            }
        }
    }
}
