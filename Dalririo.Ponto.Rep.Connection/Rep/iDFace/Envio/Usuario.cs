/*
 * Describes the users table in JSON terms. Usuario fixes the table name and passes its request
 * parameters to the generic Objeto base. The nested Parametros, Filtro and Resposta classes map
 * property names to JSON keys. AlteracaoUsuario keeps the same shape but carries one Parametros
 * under the values key.
 */
using Newtonsoft.Json;
using System.Collections.Generic;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class Usuario : Objeto<Usuario.Parametros, Usuario.Filtro, Usuario, Usuario.Resposta>
    {
        /// <summary>
        /// This table name is handed to the base constructor by both constructors in this file.
        /// </summary>
        private const string nomeTabela = "users";
        public Usuario(params Parametros[] parametros) : base(nomeTabela, parametros)
        {
        }

        /// <summary>
        /// Property names map to the names in the JsonProperty attributes; expires has no
        /// attribute, so Newtonsoft writes it under its own property name, expires.
        /// </summary>
        public class Parametros
        {
            /// <summary>
            /// 'id' => 'int?', //numeric
            /// </summary>
            [JsonProperty("id")]
            public long? Id { get; set; }
            /// <summary>
            /// 'registration' => 'string?', //text
            /// </summary>
            [JsonProperty("registration")]
            public string Registro { get; set; }
            /// <summary>
            /// 'name' => 'string', //text
            /// </summary>
            [JsonProperty("name")]
            public string Nome { get; set; }
            /// <summary>
            /// 'password' => 'string?', //text
            /// </summary>
            [JsonProperty("password")]
            public string Senha { get; set; }
            /// <summary>
            /// 'salt' => 'string?', //text
            /// </summary>
            [JsonProperty("salt")]
            public string Salt { get; set; }
            /// <summary>
            /// 'expires' => 'int?', //numeric
            /// </summary>
            public int? expires { get; set; }
            /// <summary>
            /// 'user_type_id' => 'int?', //numeric
            /// </summary>
            [JsonProperty("user_type_id")]
            public int? TipoUsuario { get; set; }
        }

        public class Filtro : Objeto<Parametros, Filtro>.Filtro
        {
            /// <summary>
            /// Reads and writes the base FiltroBase, so the filter conditions serialize under the
            /// users key.
            /// </summary>
            [JsonProperty("users")]
            public Dictionary<string, Dictionary<string, object>> ParametrosFiltro { get { return FiltroBase; } set { FiltroBase = value; } }
        }

        public class Resposta : Objeto<Parametros, Filtro, Usuario, Resposta>.Resposta
        {
            /// <summary>
            /// Reads and writes the base Objetos array, so a users list in a response body
            /// deserializes straight into it.
            /// </summary>
            [JsonProperty("users")]
            public new Parametros[] Usuarios { get { return Objetos; } set { Objetos = value; } }
        }
    }

    public class AlteracaoUsuario : Usuario
    {
        /// <summary>
        /// Calls the Usuario constructor with an empty parameter array and keeps the single
        /// parametro in its own property instead.
        /// </summary>
        public AlteracaoUsuario(Parametros parametro = null) : base()
        {
            Parametros = parametro;
        }

        /// <summary>
        /// Declared with new, so it hides the inherited Parametros name and is written under the
        /// values key.
        /// </summary>
        [JsonProperty("values")]
        public new Parametros Parametros { get; set; }
    }
}
