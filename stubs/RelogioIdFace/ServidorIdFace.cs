// Stand-in for a ControlId iDFace clock, which can't be had here: an HTTP server on 127.0.0.1
// answering the <acao>.fcgi requests with JSON, after a login (user and password given at start)
// whose session every other request carries. Its memory (users, images, AFD records, time) is the
// simulated clock's data file (see SdkRelogios.RelogioSimulado).
// Run: mono RelogioIdFace.exe <porta> <arquivo.json> <usuario> <senha>
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Net;
using System.Threading;
using Newtonsoft.Json;
using Newtonsoft.Json.Linq;
using SdkRelogios;

namespace RelogioIdFace
{
    public class ServidorIdFace : Stubs.ServidorHttp
    {
        private readonly string _arquivo;
        private readonly string _usuario;
        private readonly string _senha;
        private readonly HashSet<string> _sessoes = new HashSet<string>();

        public ServidorIdFace(int porta, string arquivo, string usuario, string senha) : base(porta)
        {
            _arquivo = arquivo;
            _usuario = usuario;
            _senha = senha;
        }

        protected override (int, string, string) Responder(HttpListenerRequest pedido, string entrada)
        {
            var acao = Path.GetFileNameWithoutExtension(pedido.Url.AbsolutePath);
            var corpo = string.IsNullOrWhiteSpace(entrada) ? new JObject() : JObject.Parse(entrada);
            var sessao = pedido.QueryString["session"];
            var (status, resposta) = acao == "login"
                ? ((string)corpo["login"] == _usuario && (string)corpo["password"] == _senha
                    ? (200, new JObject { ["session"] = Sessao() }.ToString())
                    : (401, new JObject { ["code"] = 401, ["error"] = "Usuário ou senha inválidos" }.ToString()))
                : acao == "session_is_valid" ? (200, new JObject { ["session_is_valid"] = sessao != null && _sessoes.Contains(sessao) }.ToString())
                : sessao == null || !_sessoes.Contains(sessao) ? (401, new JObject { ["code"] = 401, ["error"] = "Sessão inválida" }.ToString())
                : Executar(acao, corpo);
            return (status, acao == "get_afd" ? "text/plain" : "application/json", resposta);
        }

        private string Sessao()
        {
            var sessao = Guid.NewGuid().ToString("N");
            _sessoes.Add(sessao);
            return sessao;
        }

        private (int, string) Executar(string acao, JObject corpo)
        {
            var relogio = RelogioSimulado.AbrirArquivo(_arquivo);
            string resposta;
            switch (acao)
            {
                case "load_objects":
                    resposta = new JObject { ["users"] = new JArray(Filtrar(relogio, corpo).Select(Json)) }.ToString();
                    break;
                case "create_objects":
                    var ids = new JArray();
                    foreach (var valores in corpo["values"].Children<JObject>())
                    {
                        var usuario = new UsuarioRelogio { Id = relogio.Usuarios.Select(u => u.Id).DefaultIfEmpty(0).Max() + 1 };
                        Aplicar(usuario, valores);
                        relogio.Usuarios.Add(usuario);
                        ids.Add(usuario.Id);
                    }
                    resposta = new JObject { ["ids"] = ids }.ToString();
                    break;
                case "modify_objects":
                    var alterados = Filtrar(relogio, corpo);
                    alterados.ForEach(u => Aplicar(u, (JObject)corpo["values"]));
                    resposta = new JObject { ["changes"] = alterados.Count }.ToString();
                    break;
                case "destroy_objects":
                    var apagados = Filtrar(relogio, corpo);
                    relogio.Usuarios.RemoveAll(apagados.Contains);
                    apagados.ForEach(u => relogio.Imagens.Remove(u.Id));
                    resposta = new JObject { ["changes"] = apagados.Count }.ToString();
                    break;
                case "user_set_image_list":
                    foreach (var imagem in corpo["user_images"].Children<JObject>())
                        relogio.Imagens[(long)imagem["user_id"]] = (string)imagem["image"];
                    resposta = "{}";
                    break;
                case "set_system_time":
                    relogio.DataHora = new DateTime((int)corpo["year"], (int)corpo["month"], (int)corpo["day"], (int)corpo["hour"], (int)corpo["minute"], (int)corpo["second"]);
                    resposta = "{}";
                    break;
                case "get_afd":
                    return (200, string.Join("\r\n", relogio.RegistrosDesde((long?)corpo["initial_nsr"] ?? 1).Select(r => r.Afd())));
                case "system_information":
                    return (200, new JObject { ["serial"] = relogio.NumeroSerie, ["version"] = relogio.Firmware }.ToString());
                default:
                    return (404, new JObject { ["code"] = 404, ["error"] = "Ação desconhecida" }.ToString());
            }
            relogio.Gravar();
            return (200, resposta);
        }

        /// <summary>
        /// Users matching every "campo": { "=": valor } of where.users (all users when there is none).
        /// </summary>
        private static List<UsuarioRelogio> Filtrar(RelogioSimulado relogio, JObject corpo)
        {
            var condicoes = (corpo["where"]?["users"] as JObject)?.Properties().ToList() ?? new List<JProperty>();
            return relogio.Usuarios.Where(u => condicoes.All(c => (string)Json(u)[c.Name] == (string)c.Value["="])).ToList();
        }

        private static JObject Json(UsuarioRelogio usuario) => new JObject { ["id"] = usuario.Id, ["registration"] = usuario.Pis, ["name"] = usuario.Nome, ["password"] = usuario.Senha };

        private static void Aplicar(UsuarioRelogio usuario, JObject valores)
        {
            usuario.Pis = (string)valores["registration"] ?? usuario.Pis;
            usuario.Nome = (string)valores["name"] ?? usuario.Nome;
            usuario.Senha = (string)valores["password"] ?? usuario.Senha;
        }

        public static void Main(string[] args)
        {
            var servidor = new ServidorIdFace(int.Parse(args[0]), args[1], args[2], args[3]);
            servidor.Iniciar();
            Console.WriteLine($"Relógio iDFace em http://127.0.0.1:{args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
