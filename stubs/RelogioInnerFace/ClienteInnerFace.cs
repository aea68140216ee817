// Stand-in for a TopData InnerFace clock, which can't be had here: a WebSocket client that keeps
// connecting to the service's ws://<host>:<porta>/pub/chat, registers with "reg" and answers
// setuserinfo, deleteuser, getuserlist and getalllog (pages of tamanhoPagina, count/from/to) from
// the simulated clock's data file: users keyed by Id (enrollid), images in Imagens, punch records
// whose Pis holds the enrollid. With aovivo, a punch comes in while the service talks to it: before
// each answer the clock pushes its last punch with a sendlog command.
// Run: mono RelogioInnerFace.exe ws://127.0.0.1:<porta>/pub/chat <arquivo.json> [tamanhoPagina] [aovivo]
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Threading;
using Newtonsoft.Json.Linq;
using SdkRelogios;
using WebSocketSharp;

namespace RelogioInnerFace
{
    public class ClienteInnerFace
    {
        private readonly string _url;
        private readonly string _arquivo;
        private readonly int _tamanhoPagina;
        private readonly bool _aoVivo;
        private WebSocket _socket;
        private volatile bool _ativo;
        private List<JObject> _pendentes = new List<JObject>();
        private int _inicio;

        public ClienteInnerFace(string url, string arquivo, int tamanhoPagina = 100, bool aoVivo = false)
        {
            _url = url;
            _arquivo = arquivo;
            _tamanhoPagina = tamanhoPagina;
            _aoVivo = aoVivo;
        }

        public void Iniciar()
        {
            _ativo = true;
            new Thread(() =>
            {
                while (_ativo)
                {
                    if (_socket == null || _socket.ReadyState != WebSocketState.Open)
                        Conectar();
                    Thread.Sleep(500);
                }
                _socket?.Close();
            }) { IsBackground = true }.Start();
        }

        public void Parar() => _ativo = false;

        private void Conectar()
        {
            var socket = new WebSocket(_url);
            socket.Log.Output = (dados, arquivo) => { };
            socket.OnMessage += (s, e) => Responder(socket, e.Data);
            socket.Connect();
            if (socket.ReadyState != WebSocketState.Open)
                return;
            _socket = socket;
            var relogio = RelogioSimulado.AbrirArquivo(_arquivo);
            socket.Send(new JObject { ["cmd"] = "reg", ["sn"] = relogio.NumeroSerie }.ToString());
        }

        private void Responder(WebSocket socket, string mensagem)
        {
            var json = JObject.Parse(mensagem);
            var comando = (string)json["cmd"];
            if (comando == null || comando == "setdevinfo")
                return;

            var relogio = RelogioSimulado.AbrirArquivo(_arquivo);
            var resposta = new JObject { ["ret"] = comando, ["result"] = true };
            switch (comando)
            {
                case "setuserinfo":
                    var id = (long)json["enrollid"];
                    relogio.Usuarios.RemoveAll(u => u.Id == id);
                    relogio.Usuarios.Add(new UsuarioRelogio { Id = id, Pis = id.ToString(), Nome = (string)json["name"], Cartao = (string)json["card"], Senha = (string)json["pwd"] });
                    if ((int)json["backupnum"] == 50)
                        relogio.Imagens[id] = (string)json["record"];
                    resposta["sn"] = relogio.NumeroSerie;
                    break;
                case "deleteuser":
                    var excluido = (long)json["enrollid"];
                    relogio.Usuarios.RemoveAll(u => u.Id == excluido);
                    relogio.Imagens.Remove(excluido);
                    resposta["enrollid"] = excluido;
                    break;
                case "getuserlist":
                    Pagina(resposta, (bool)json["stn"], () => relogio.Usuarios.Select(u => new JObject { ["enrollid"] = u.Id, ["admin"] = 0, ["backupnum"] = relogio.Imagens.ContainsKey(u.Id) ? 50 : 0 }));
                    break;
                case "getalllog":
                    var de = Data(json["from"]) ?? DateTime.MinValue;
                    var ate = Data(json["to"])?.AddDays(1) ?? DateTime.MaxValue;
                    Pagina(resposta, (bool)json["stn"], () => relogio.Registros.Where(r => r.DataHora >= de && r.DataHora < ate).OrderBy(r => r.DataHora)
                        .Select(Registro));
                    break;
                default:
                    resposta["result"] = false;
                    break;
            }
            relogio.Gravar();
            if (_aoVivo)
                socket.Send(new JObject { ["cmd"] = "sendlog", ["sn"] = relogio.NumeroSerie, ["count"] = 1, ["record"] = new JArray(relogio.Registros.Skip(relogio.Registros.Count - 1).Select(Registro)) }.ToString());
            socket.Send(resposta.ToString());
        }

        private static JObject Registro(RegistroRelogio r) => new JObject { ["enrollid"] = long.Parse(r.Pis), ["time"] = r.DataHora.ToString("yyyy-MM-dd HH:mm:ss"), ["mode"] = 8, ["inout"] = 0, ["event"] = 0 };

        /// <summary>
        /// stn starts the list over; each call answers the next page of it.
        /// </summary>
        private void Pagina(JObject resposta, bool primeira, Func<IEnumerable<JObject>> itens)
        {
            if (primeira)
            {
                _pendentes = itens().ToList();
                _inicio = 0;
            }
            var pagina = _pendentes.Skip(_inicio).Take(_tamanhoPagina).ToList();
            resposta["count"] = _pendentes.Count;
            resposta["from"] = _inicio;
            resposta["to"] = _inicio + pagina.Count - 1;
            resposta["record"] = new JArray(pagina);
            _inicio += pagina.Count;
        }

        private static DateTime? Data(JToken valor) => valor == null ? (DateTime?)null : DateTime.ParseExact((string)valor, "yyyy-MM-dd", CultureInfo.InvariantCulture);

        public static void Main(string[] args)
        {
            new ClienteInnerFace(args[0], args[1], args.Length > 2 ? int.Parse(args[2]) : 100, args.Length > 3 && args[3] == "aovivo").Iniciar();
            Console.WriteLine($"Relógio InnerFace conectando a {args[0]}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
