// Stand-in for the cloud API, which can't be had here: an HTTP server on 127.0.0.1 answering /tlb
// and the APIWPEREP routes the cloud repositories call, with JSON held in a data folder:
//   written by the tester: configuracoes.json, empresas.json, funcionarios-<coletor>.json,
//                          controle-versao.json
//   written by the calls:  the same files (NSR, sent flags), funcionarios-enviados-<coletor>.json,
//                          marcacoes.json, logs.json, status.json, integracoes.json
// Every APIWPEREP route wants the header wpe_token equal to the token given at start (else 401).
// Run: mono ServidorNuvem.exe <porta> <token> <pasta>; set CloudUrl=http://127.0.0.1:<porta>
using System;
using System.IO;
using System.Linq;
using System.Net;
using System.Text.RegularExpressions;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServidorNuvem
{
    /// <summary>
    /// Responder answers /tlb without a token, then checks the prefix and wpe_token before Rota
    /// tries each route in order; an unmatched route gives 404. Every route rereads its JSON array
    /// file and writes it back whole, so edits to the files show on the next request. POST
    /// Configuracao/&lt;n&gt; and Empresa/&lt;n&gt; drop every item whose codigo or id equals n and
    /// append the posted item. Any other method on Funcionario/&lt;n&gt; lists the employees whose
    /// empresa/filial/matricula key is not yet in the sent file. Marcacao/&lt;n&gt;/sem-nsr numbers
    /// marks per their coletor field from the highest stored NSR, so stored 4 and 7 give 8 and 9.
    /// </summary>
    public class Servidor : Stubs.ServidorHttp
    {
        private readonly string _token;
        private readonly string _pasta;

        public Servidor(int porta, string token, string pasta) : base(porta)
        {
            _token = token;
            _pasta = pasta;
        }

        protected override (int, string, string) Responder(HttpListenerRequest pedido, string entrada)
        {
            var caminho = pedido.Url.AbsolutePath.TrimEnd('/');
            var (status, corpo) = caminho == "/tlb" ? (200, "{}")
                : !caminho.StartsWith("/APIWPEREP/api/") ? (404, "")
                : pedido.Headers["wpe_token"] != _token ? (401, "{\"message\":\"Token inválido\"}")
                : Rota(pedido.HttpMethod, caminho.Substring("/APIWPEREP/api/".Length), entrada);
            return (status, "application/json", corpo);
        }

        private (int, string) Rota(string metodo, string rota, string entrada)
        {
            Match m;
            if (metodo == "GET" && rota == "Configuracao")
                return Ok(Lista("configuracoes"));
            if (metodo == "POST" && (m = Regex.Match(rota, @"^Configuracao/(\d+)$")).Success)
                return Substituir("configuracoes", "codigo", m.Groups[1].Value, JObject.Parse(entrada));
            if (metodo == "GET" && rota == "Empresa")
                return Ok(Lista("empresas"));
            if (metodo == "POST" && (m = Regex.Match(rota, @"^Empresa/(\d+)$")).Success)
                return Substituir("empresas", "id", m.Groups[1].Value, JObject.Parse(entrada));
            if (metodo == "GET" && (m = Regex.Match(rota, @"^Equipamento/(\d+)/atualizar-nsr/(\d+)$")).Success)
            {
                var configuracoes = Lista("configuracoes");
                foreach (var c in configuracoes.Children<JObject>().Where(c => Valor(c, "codigo") == m.Groups[1].Value))
                    c[Chave(c, "nsr")] = long.Parse(m.Groups[2].Value);
                Gravar("configuracoes", configuracoes);
                return Ok(null);
            }
            if ((m = Regex.Match(rota, @"^Funcionario/(\d+)$")).Success)
            {
                var enviados = Lista("funcionarios-enviados-" + m.Groups[1].Value);
                if (metodo == "POST")
                {
                    foreach (var f in JArray.Parse(entrada))
                        enviados.Add(f);
                    Gravar("funcionarios-enviados-" + m.Groups[1].Value, enviados);
                    return Ok(null);
                }
                string ChaveFuncionario(JToken f) => $"{Valor((JObject)f, "empresa")}/{Valor((JObject)f, "filial")}/{Valor((JObject)f, "matricula")}";
                var jaEnviados = enviados.Select(ChaveFuncionario).ToList();
                return Ok(new JArray(Lista("funcionarios-" + m.Groups[1].Value).Where(f => !jaEnviados.Contains(ChaveFuncionario(f)))));
            }
            if (metodo == "POST" && (rota == "Log" || rota == "Status"))
            {
                var arquivo = rota == "Log" ? "logs" : "status";
                var lista = Lista(arquivo);
                lista.Add(JObject.Parse(entrada));
                Gravar(arquivo, lista);
                return Ok(null);
            }
            if (metodo == "POST" && rota == "Marcacao/Integrar")
            {
                var integracoes = Lista("integracoes");
                integracoes.Add(DateTime.Now);
                Gravar("integracoes", integracoes);
                return Ok(null);
            }
            if (metodo == "POST" && (m = Regex.Match(rota, @"^Marcacao/(\d+)(/sem-nsr)?$")).Success)
            {
                var marcacoes = Lista("marcacoes");
                var ultimoNsr = new System.Collections.Generic.Dictionary<string, long>();
                foreach (var marcacao in JArray.Parse(entrada).Children<JObject>())
                {
                    var coletor = Valor(marcacao, "coletor");
                    if (m.Groups[2].Success)
                    {
                        if (!ultimoNsr.TryGetValue(coletor, out var nsr))
                            nsr = Marcacoes(marcacoes, coletor).Select(x => (long)x[Chave(x, "nsr")]).DefaultIfEmpty(0).Max();
                        marcacao[Chave(marcacao, "nsr")] = ultimoNsr[coletor] = nsr + 1;
                    }
                    marcacoes.Add(marcacao);
                }
                Gravar("marcacoes", marcacoes);
                return Ok(null);
            }
            if (metodo == "GET" && (m = Regex.Match(rota, @"^Marcacao/coletor/(\d+)/(nsr/(\d+)|ultima)$")).Success)
            {
                var doColetor = Marcacoes(Lista("marcacoes"), m.Groups[1].Value).OrderBy(x => (long)x[Chave(x, "nsr")]);
                return Ok(m.Groups[3].Success ? doColetor.FirstOrDefault(x => Valor(x, "nsr") == m.Groups[3].Value) : doColetor.LastOrDefault());
            }
            if (metodo == "GET" && rota == "ControleVersao")
                return Ok(JObject.Parse(File.ReadAllText(Arquivo("controle-versao"))));
            return (404, "");
        }

        private static (int, string) Ok(JToken corpo) => (200, corpo?.ToString(Formatting.None) ?? "null");

        private string Arquivo(string nome) => Path.Combine(_pasta, nome + ".json");

        private JArray Lista(string nome) => File.Exists(Arquivo(nome)) ? JArray.Parse(File.ReadAllText(Arquivo(nome))) : new JArray();

        private void Gravar(string nome, JArray lista) => File.WriteAllText(Arquivo(nome), lista.ToString(Formatting.Indented));

        private (int, string) Substituir(string nome, string campo, string valor, JObject item)
        {
            var lista = new JArray(Lista(nome).Children<JObject>().Where(x => Valor(x, campo) != valor)) { item };
            Gravar(nome, lista);
            return Ok(null);
        }

        private static JObject[] Marcacoes(JArray marcacoes, string coletor) => marcacoes.Children<JObject>().Where(x => Valor(x, "coletor") == coletor).ToArray();

        /// <summary>
        /// Property names are matched ignoring case: the tester may write PascalCase, the service
        /// posts camelCase.
        /// </summary>
        private static string Chave(JObject objeto, string nome) => objeto.Properties().FirstOrDefault(p => string.Equals(p.Name, nome, StringComparison.OrdinalIgnoreCase))?.Name ?? nome;

        private static string Valor(JObject objeto, string nome) => objeto[Chave(objeto, nome)]?.ToString();

        public static void Main(string[] args)
        {
            var servidor = new Servidor(int.Parse(args[0]), args[1], args[2]);
            servidor.Iniciar();
            Console.WriteLine($"Nuvem em http://127.0.0.1:{args[0]} (dados em {args[2]})");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
