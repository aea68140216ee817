/*
 * Plain data carrier holding a token, company name, numeric serial number and registration number,
 * which callers fill through the public setters.
 */
using Newtonsoft.Json;
using System;
using System.Net.Http;
using System.Net.Http.Headers;

namespace Dalririo.Ponto.Rep.Configurador.DTO
{
    public class CredencialDTO
    {
        public string Token { get; set; }
        public string RazaoSocial { get; set; }
        public Int32 NumeroSerie { get; set; }
        public string NumeroInscricao { get; set; }

        /// <summary>
        /// The empty constructor lets an instance be created first and populated property by
        /// property.
        /// </summary>
        public CredencialDTO() { }
    }
}
