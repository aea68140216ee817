// Shared by the HTTP stand-ins (licence server, cloud API, iDFace clock): listens on 127.0.0.1 and
// answers one request at a time through Responder; an exception answers 500 with its message.
using System;
using System.IO;
using System.Net;
using System.Text;
using System.Threading;
using Newtonsoft.Json;

namespace Stubs
{
    public abstract class ServidorHttp
    {
        private readonly HttpListener _ouvinte = new HttpListener();

        protected ServidorHttp(int porta) => _ouvinte.Prefixes.Add($"http://127.0.0.1:{porta}/");

        public void Iniciar()
        {
            _ouvinte.Start();
            new Thread(() =>
            {
                while (_ouvinte.IsListening)
                {
                    try
                    {
                        Atender(_ouvinte.GetContext());
                    }
                    catch (HttpListenerException)
                    {
                    }
                }
            }) { IsBackground = true }.Start();
        }

        public void Parar() => _ouvinte.Stop();

        /// <summary>
        /// Status, content type and body for the request, whose body is given read.
        /// </summary>
        protected abstract (int, string, string) Responder(HttpListenerRequest pedido, string entrada);

        private void Atender(HttpListenerContext contexto)
        {
            int status;
            string tipo, corpo;
            try
            {
                string entrada;
                using (var leitor = new StreamReader(contexto.Request.InputStream, Encoding.UTF8))
                    entrada = leitor.ReadToEnd();
                (status, tipo, corpo) = Responder(contexto.Request, entrada);
            }
            catch (Exception ex)
            {
                (status, tipo, corpo) = (500, "application/json", JsonConvert.SerializeObject(new { message = ex.Message }));
            }

            var bytes = Encoding.UTF8.GetBytes(corpo);
            contexto.Response.StatusCode = status;
            contexto.Response.ContentType = tipo + "; charset=utf-8";
            contexto.Response.OutputStream.Write(bytes, 0, bytes.Length);
            contexto.Response.Close();
        }
    }
}
