// Stand-in for the licence server, which can't be had here: an HTTP server on 127.0.0.1 that
// always refuses the licence routes (Wacesso, Wgep, Wpe, InscricaoAdicional: 403 with a text body)
// and answers VersaoSistema/{tipoSolucao}[?vertical=] from a data file
// ({ tipo: { vertical or "": VersaoSistemaVM } }).
// Run: mono ServidorLicencas.exe <porta> [versoes.json]; point Urls.BaseUrl at http://127.0.0.1:<porta>/licenca
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;

namespace ServidorLicencas
{
    public class Servidor : Stubs.ServidorHttp
    {
        private readonly string _arquivoVersoes;

        public Servidor(int porta, string arquivoVersoes) : base(porta)
        {
            _arquivoVersoes = arquivoVersoes;
        }

        protected override (int, string, string) Responder(HttpListenerRequest pedido, string entrada)
        {
            var segmentos = pedido.Url.AbsolutePath.Split(new[] { '/' }, StringSplitOptions.RemoveEmptyEntries).ToList();
            var indice = segmentos.IndexOf("VersaoSistema");
            if (indice < 0 || indice + 1 >= segmentos.Count)
                return (403, "text/plain", "Licença recusada");

            var versoes = JsonConvert.DeserializeObject<Dictionary<string, Dictionary<string, JObject>>>(File.ReadAllText(_arquivoVersoes));
            var vertical = pedido.QueryString["vertical"] ?? "";
            return versoes.TryGetValue(segmentos[indice + 1], out var verticais) && verticais.TryGetValue(vertical, out var versao)
                ? (200, "application/json", JsonConvert.SerializeObject(new { IsValid = true, Data = versao }))
                : (404, "text/plain", "Versão não encontrada");
        }

        public static void Main(string[] args)
        {
            var servidor = new Servidor(int.Parse(args[0]), args.Length > 1 ? args[1] : Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "versoes.json"));
            servidor.Iniciar();
            Console.WriteLine($"Servidor de licenças em http://127.0.0.1:{args[0]}/licenca");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
