/*
 * Wraps a remote HTTP API behind repository classes for connection configurations, companies,
 * equipment, employees, logs, punch records, status and version. Every repository shares the
 * HttpClient passed to its constructor and sends its requests through two base-class helpers.
 * PostAsync sends an optional camelCase JSON body and discards the reply. GetAsync deserializes
 * the reply into the requested type. Both helpers build the address from BaseUrl plus a relative
 * route and attach a token header read from configuration on each call, and they turn non-success
 * status codes into exceptions that some repositories convert to null or false.
 */
using Dalririo.Ponto.Rep.Infra;
using Newtonsoft.Json;
using Newtonsoft.Json.Serialization;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Net.Http;
using System.Text;
using System.Threading.Tasks;

namespace Dalririo.Ponto.Rep.Repository.Core.Repositories
{
    /// <summary>
    /// Holds the shared client, the address and the two request helpers; subclasses only choose
    /// routes and payloads.
    /// </summary>
    public class BaseRepository
    {
        /// <summary>
        /// Supplied by the caller and never disposed here, so its lifetime belongs to whoever
        /// created it.
        /// </summary>
        protected internal readonly HttpClient Client;
        /// <summary>
        /// Evaluated once when each repository is constructed, so a later change to the cloud
        /// setting reaches only repositories created afterwards.
        /// </summary>
        protected internal readonly string BaseUrl = UrlNuvem + "/APIWPEREP";

        /// <summary>
        /// The cloud's base address: the CloudUrl setting, or https://app.example when blank.
        /// </summary>
        public static string UrlNuvem => Config.Retornar(AppConfig.CloudUrl) is var url && !string.IsNullOrWhiteSpace(url) ? url.TrimEnd('/') : "https://app.example";

        public BaseRepository(HttpClient client)
        {
            Client = client;
        }

        /// <summary>
        /// Sends a POST to BaseUrl/requestUri; when entidade is null the request carries no body at
        /// all, as IntegrarMarcacoes uses it.
        /// </summary>
        protected async Task PostAsync(string requestUri, object entidade = null)
        {
            // Read on every call instead of being placed in the client's default headers, so the
            // shared HttpClient is not mutated and a changed token takes effect at the next
            // request.
            string wpeToken = Config.Retornar(AppConfig.WpeRep, "wpe_rep");

            string urlCompleta = $"{BaseUrl}/{requestUri}";

            using (var requestMessage = new HttpRequestMessage(HttpMethod.Post, urlCompleta))
            {
                if (entidade != null)
                {
                    // Property names are written in camelCase, e.g. a Codigo property is sent as
                    // "codigo".
                    string json = JsonConvert.SerializeObject(entidade, new JsonSerializerSettings
                    {
                        ContractResolver = new CamelCasePropertyNamesContractResolver()
                    });
                    requestMessage.Content = new StringContent(json, Encoding.UTF8, "application/json");
                }

                requestMessage.Headers.Add("wpe_token", wpeToken);

                using (var response = await Client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    // Throws HttpRequestException for any status outside 200–299; apart from this
                    // check the response body is ignored.
                    response.EnsureSuccessStatusCode();
                }
            }
        }

        /// <summary>
        /// Uses the same address and header scheme as PostAsync; the body is read as a string and
        /// deserialized with Json.NET defaults, whose property matching ignores case, so camelCase
        /// replies still bind to the entity properties.
        /// </summary>
        protected async Task<T> GetAsync<T>(string requestUri)
        {
            string wpeToken = Config.Retornar(AppConfig.WpeRep, "wpe_rep");

            string urlCompleta = $"{BaseUrl}/{requestUri}";

            using (var requestMessage = new HttpRequestMessage(HttpMethod.Get, urlCompleta))
            {
                requestMessage.Headers.Add("wpe_token", wpeToken);

                using (var response = await Client.SendAsync(requestMessage).ConfigureAwait(false))
                {
                    response.EnsureSuccessStatusCode();
                    // An empty body deserializes to null for reference types, so callers may
                    // receive null without an exception.
                    return JsonConvert.DeserializeObject<T>(await response.Content.ReadAsStringAsync());
                }
            }
        }
    }

    public class ConfiguracaoConexaoRepository : BaseRepository, Domain.Interface.IRepository.IConfiguracaoConexaoRepository, Domain.Interface.IRepository.IBaseRepository<Domain.Entities.ConfiguracaoConexao>
    {
        public ConfiguracaoConexaoRepository(HttpClient client) : base(client)
        {
        }

        public IEnumerable<Domain.Entities.ConfiguracaoConexao> RetornarConfiguracoes()
        {
            // Blocks the calling thread on the async fetch; a failure surfaces as an
            // AggregateException wrapping the HTTP error.
            return RetornarTodos().Result;
        }

        public async Task<IList<Domain.Entities.ConfiguracaoConexao>> RetornarTodos()
        {
            return await GetAsync<List<Domain.Entities.ConfiguracaoConexao>>("api/Configuracao");
        }

        public async Task<Domain.Entities.ConfiguracaoConexao> Salvar(Domain.Entities.ConfiguracaoConexao entidade)
        {
            // The configuration's Codigo selects the route, e.g. Codigo 7 posts to
            // api/Configuracao/7.
            string requestUri = $"api/Configuracao/{entidade.Codigo}";
            await PostAsync(requestUri, entidade);
            // Returns the same instance it was given; nothing from the server reply is merged
            // back.
            return entidade;
        }
    }

    public class EmpresaRepository : BaseRepository, Domain.Interface.IRepository.IEmpresaRepository, Domain.Interface.IRepository.IBaseRepository<Domain.Entities.Empresa>
    {
        public EmpresaRepository(HttpClient client) : base(client)
        {
        }

        /// <summary>
        /// Downloads the full company list and searches it locally: the first company whose
        /// Coletores contains the collector id wins, and null is returned when none match.
        /// </summary>
        public async Task<Domain.Entities.Empresa> RetornarEmpresaPorColetor(long coletor)
        {
            var entidades = await GetAsync<List<Domain.Entities.Empresa>>("api/Empresa");
            return entidades.FirstOrDefault(e => e.Coletores.Contains(coletor));
        }

        public async Task<Domain.Entities.Empresa> Salvar(Domain.Entities.Empresa entidade)
        {
            string requestUri = $"api/Empresa/{entidade.Id}";
            await PostAsync(requestUri, entidade);
            return entidade;
        }
    }

    public class EquipamentoRepository : BaseRepository, Domain.Interface.IRepository.IEquipamentoRepository, Domain.Interface.IRepository.IBaseRepository<Domain.Entities.Equipamento>
    {
        public EquipamentoRepository(HttpClient client) : base(client)
        {
        }

        public void AtualizarNSR(int coletorId, int nsr)
        {
            // Both values travel in the route of a GET, e.g. collector 3 and NSR 120 call
            // api/Equipamento/3/atualizar-nsr/120.
            string requestUri = $"api/Equipamento/{coletorId}/atualizar-nsr/{nsr}";
            // The reply is deserialized as object and dropped; Wait blocks the caller and wraps
            // any failure in AggregateException.
            GetAsync<object>(requestUri).Wait();
        }

        public Domain.Entities.Equipamento RetornarPorId(int id)
        {
            return null;
        }

        public Domain.Entities.Equipamento RetornarPorNumeroFabricacao(string numeroFabricacao)
        {
            return null;
        }

        public IList<Domain.Entities.Equipamento> RetornarTodos()
        {
            return null;
        }
    }

    public class FuncionarioRepository : BaseRepository, Domain.Interface.IRepository.IFuncionarioRepository, Domain.Interface.IRepository.IBaseRepository<Domain.Entities.Funcionario>
    {
        public FuncionarioRepository(HttpClient client) : base(client)
        {
        }

        public async Task<List<Domain.Entities.Funcionario>> RetornarFuncionariosParaEnvio(long coletorId)
        {
            // GET on this route returns the list, and SalvarFuncionariosEnviados posts to the same
            // route.
            string requestUri = $"api/Funcionario/{coletorId}";
            return await GetAsync<List<Domain.Entities.Funcionario>>(requestUri);
        }

        public async Task<Domain.Entities.Funcionario> Salvar(Domain.Entities.Funcionario entidade)
        {
            // Wraps the single employee in a list and posts it under collector id 0, that is to
            // api/Funcionario/0.
            await SalvarFuncionariosEnviados(new List<Domain.Entities.Funcionario> { entidade }, 0);
            return entidade;
        }

        public async Task SalvarFuncionariosEnviados(List<Domain.Entities.Funcionario> funcionarios, long coletorId)
        {
            string requestUri = $"api/Funcionario/{coletorId}";
            // The whole list goes in one request body with no batching.
            await PostAsync(requestUri, funcionarios);
        }
    }

    public class LogRepository : BaseRepository, Domain.Interface.IRepository.ILogRepository, Domain.Interface.IRepository.IBaseRepository<Domain.Entities.Log>
    {
        public LogRepository(HttpClient client) : base(client)
        {
        }

        public async Task Salvar(int codigoRelogio, string conteudo)
        {
            // Built from the two arguments and posted; failures propagate to the caller.
            var entidade = new Domain.Entities.Log(codigoRelogio, conteudo);
            string requestUri = "api/Log";
            await PostAsync(requestUri, entidade);
        }
    }

    public class MarcacaoRepository : BaseRepository, Domain.Interface.IRepository.IMarcacaoRepository, Domain.Interface.IRepository.IBaseRepository<Domain.Entities.Marcacao>
    {
        public int UltimasInseridas { get; set; }
        public long? UltimoNsrInserido { get; set; }

        public MarcacaoRepository(HttpClient client) : base(client)
        {
        }

        /// <summary>
        /// Busca na API a marcação do coletor pelo NSR.
        /// </summary>
        public async Task<Domain.Entities.Marcacao> BuscarPorNsrAsync(long coletorId, long nsr)
        {
            // Any failure, including a non-success status such as 404, yields null, so callers
            // cannot tell a missing record from an unreachable API.
            try
            {
                return await GetAsync<Domain.Entities.Marcacao>($"api/Marcacao/coletor/{coletorId}/nsr/{nsr}");
            }
            catch (HttpRequestException)
            {
                return null;
            }
            catch (Exception)
            {
                return null;
            }
        }

        public async Task<bool> IntegrarMarcacoes()
        {
            try
            {
                // Posts to the integrate route with no body; any exception is swallowed and
                // reported only as false.
                await PostAsync("api/Marcacao/Integrar");
                return true;
            }
            catch (Exception)
            {
                return false;
            }
        }

        /// <summary>
        /// Envia à API as marcações processadas.
        /// Coletor Topdata (InnerFace) usa a rota /{empresaId}/sem-nsr com lotes de 5000.
        /// Demais coletores usam a rota /{empresaId} direta.
        /// </summary>
        public async Task<bool> SalvarMarcacoes(List<Domain.Entities.Marcacao> marcacoes, Domain.Entities.ConfiguracaoConexao configuracao)
        {
            try
            {
                // The manufacturer and model check runs inside the try, so an exception it raises,
                // for example on a null Relogio, also ends as false.
                if (IsTopDataInnerFace(configuracao))
                {
                    // Rota sem-nsr: aceita marcações sem número NSR (InnerFace)
                    string endpoint = $"api/Marcacao/{configuracao.Relogio.Empresa}/sem-nsr";

                    const int TAMANHO_LOTE = 5000;

                    // Example: 12001 records give ceil(12001 / 5000) = 3 batches of 5000, 5000 and
                    // 2001; an empty list gives 0 batches, no request is sent and true is
                    // returned.
                    int totalLotes = (int)Math.Ceiling((double)marcacoes.Count / TAMANHO_LOTE);

                    for (int i = 0; i < marcacoes.Count; i += TAMANHO_LOTE)
                    {
                        // Slices the list at offset i; only the last slice may be shorter than
                        // TAMANHO_LOTE.
                        var lote = marcacoes.Skip(i).Take(TAMANHO_LOTE).ToList();
                        // Batch numbers are 1-based: i = 10000 gives batch 3.
                        int numeroLote = (i / TAMANHO_LOTE) + 1;

                        Infra.LogEventos.GravarLog($"[InnerFace] POST {endpoint} — lote {numeroLote}/{totalLotes}: {lote.Count} marcação(ões) (total={marcacoes.Count})");

                        // Batches are awaited one at a time; if one fails, earlier batches are
                        // already on the server, later ones are never sent, and the method returns
                        // false.
                        await PostAsync(endpoint, lote);

                        Infra.LogEventos.GravarLog($"[InnerFace] Lote {numeroLote}/{totalLotes} enviado com sucesso.");
                    }

                    return true;
                }

                // Other collectors send every record in one request to the company route, without
                // batching.
                string requestUri = $"api/Marcacao/{configuracao.Relogio.Empresa}";
                await PostAsync(requestUri, marcacoes);
                return true;
            }
            catch (Exception ex)
            {
                // Every failure, on either route, is logged with the configuration's Codigo and
                // reported as false instead of being rethrown.
                Infra.LogEventos.GravarLog(ex, $"[InnerFace] Erro ao enviar marcações para a API (coletor={configuracao.Codigo})");
                return false;
            }
        }

        private bool IsTopDataInnerFace(Domain.Entities.ConfiguracaoConexao configuracao)
        {
            // Compares lower-cased strings with the enum member names, so "TOPDATA" matches
            // TopData; the model is checked only when the manufacturer matches.
            if (configuracao.Relogio.Fabricante.ToLower() == Domain.Enum.FabricanteRelogio.TopData.ToString().ToLower())
            {
                return configuracao.Relogio.Modelo.ToLower() == Domain.Enum.Topdata.InnerFace.ToString().ToLower();
            }
            return false;
        }

        public async Task<Domain.Entities.Marcacao> BuscarUltimaMarcacaoDoColetorAsync(long coletorId)
        {
            try
            {
                // Same catch-all pattern: any error, including a missing record, returns null.
                return await GetAsync<Domain.Entities.Marcacao>($"api/Marcacao/coletor/{coletorId}/ultima");
            }
            catch (Exception)
            {
                return null;
            }
        }
    }

    public class StatusRepository : BaseRepository, Domain.Interface.IRepository.IStatusRepository, Domain.Interface.IRepository.IBaseRepository<Domain.Entities.Status>
    {
        public StatusRepository(HttpClient client) : base(client)
        {
        }

        public async Task Salvar(int codigoRelogio, int tipo, int status, string observacao)
        {
            // Built from the four values and posted; with no error handling here, HTTP failures
            // reach the caller.
            var entidade = new Domain.Entities.Status(codigoRelogio, tipo, status, observacao);
            string requestUri = "api/Status";
            await PostAsync(requestUri, entidade);
        }
    }

    public class VersaoRepository : BaseRepository, Domain.Interface.IRepository.IVersaoRepository
    {
        public VersaoRepository(HttpClient client) : base(client)
        {
        }

        public async Task<Domain.Entities.Versao> RetornarVersaoAtual(bool testeConexao = false)
        {
            // Only the formatted version from the reply is used, and the returned Versao always
            // has ValidaVersao set to true.
            var versao = await GetAsync<Domain.Entities.ControleVersao>("api/ControleVersao");

            return new Domain.Entities.Versao
            {
                ValidaVersao = true,
                VersaoAtual = versao.VersaoFormatada,
            };
        }
    }
}
