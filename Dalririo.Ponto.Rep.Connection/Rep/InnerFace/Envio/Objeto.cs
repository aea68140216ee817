/*
 * Describes a query sent to a device as JSON holding an object name, values, limit, offset, order,
 * group and, one layer up, a where filter. The four generic layers stack. The first stores values
 * and reads order and group field names from JsonProperty attributes. The second builds filters by
 * reflection. The third re-exposes each builder returning T so calls chain. The fourth sends the
 * query through RepControlIdFace and returns the objects of its typed reply. Members left null are
 * dropped when serialized with ToJson.
 */
using System;
using Dalririo.Ponto.Rep.Infra.Extensions;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Dalririo.Ponto.Rep.Connection.Enum;
using Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Comandos;
using Dalririo.Ponto.Rep.Domain.Entities;
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.InnerFace.Envio
{
    public class Objeto<Parametro>
    {
        [JsonProperty("object")] public string NomeObjeto { get; }
        
        [JsonProperty("values")]
        public Parametro[] Parameters
        {
            // Copies ParametersList into a new array on each read and gives null until a parameter
            // is added, so "values" is omitted rather than sent empty.
            get
            {
                if (ParametersList == null)
                    return null;

                var count = ParametersList.Count;
                Parametro[] parameters = new Parametro[count];

                for (int i = 0; i < count; i++)
                {
                    parameters[i] = ParametersList[i];
                }

                return parameters;
            }
        }
        [JsonProperty("limit")] public int? Limite { get; set; }
        [JsonProperty("offset")] public int? Offset { get; set; }
        [JsonProperty("order")] public string[] Order { get; set; }
        [JsonProperty("group")] public string[] Group { get; set; }
        /// <summary>
        /// Working list behind "values"; the serializer skips it and writes only the array copy.
        /// </summary>
        [JsonIgnore]
        public List<Parametro> ParametersList { get; set; }

        public Objeto(string nome, params Parametro[] parametros)
        {
            NomeObjeto = nome;
            AdicionarParametro(parametros);
        }

        public void AdicionarParametro(params Parametro[] parametro)
        {
            // An empty call leaves the list null; later calls append, keeping values in call
            // order.
            if (parametro.Length > 0)
            {
                if (ParametersList == null)
                    ParametersList = new List<Parametro>();

                ParametersList.AddRange(parametro);
            }
        }

        public void AdicionarOrdenacao(Expression<Func<Parametro, object>> campo)
        {
            // Replaces any earlier ordering, so calling twice keeps only the last field; a null
            // from AdicionarCampo leaves "order" unset.
            Order = AdicionarCampo(campo);
        }

        public void AdicionarAgrupamento(Expression<Func<Parametro, object>> campo)
        {
            Group = AdicionarCampo(campo);
        }

        /// <summary>
        /// Reads the first constructor argument of the first attribute on the selected property,
        /// which is the JsonProperty name. For example, p =&gt; p.Nome with [JsonProperty("name")]
        /// gives ["name"]. The selector must be a plain property access. A value-type property is
        /// wrapped in a Convert node, whose operand is the property. Returns null when the property
        /// has no attribute.
        /// </summary>
        private string[] AdicionarCampo(Expression<Func<Parametro, object>> campo)
        {
            var membro = (campo.Body is UnaryExpression conversao ? conversao.Operand : campo.Body) as MemberExpression;
            IEnumerable<CustomAttributeData> customAttributes =
                (membro.Member as System.Reflection.PropertyInfo).CustomAttributes;
            // Only the first attribute is examined: if it takes no constructor argument, the break
            // ends the search and null is returned, even when later attributes have arguments.
            foreach (CustomAttributeData attribute in customAttributes)
            {
                foreach (System.Reflection.CustomAttributeTypedArgument argumento in attribute.ConstructorArguments)
                {
                    return new[] { argumento.Value.ToString() };
                }

                break;
            }

            return null;
        }
    }

    /// <summary>
    /// Adds the "where" filter; FiltroObjeto must derive from the nested Filtro and have a
    /// parameterless constructor so it can be created on first use.
    /// </summary>
    public class Objeto<Parametro, FiltroObjeto> : Objeto<Parametro>
        where FiltroObjeto : Objeto<Parametro, FiltroObjeto>.Filtro, new()
    {
        public Objeto(string nome, params Parametro[] parametros) : base(nome, parametros)
        {
        }

        [JsonProperty("where")] public FiltroObjeto Filtros { get; set; }
        
        /// <summary>
        /// An empty call changes nothing, so "where" stays null and omitted until a real filter
        /// arrives.
        /// </summary>
        public void AdicionarFiltro(params FiltroParametros[] filtros)
        {
            if (filtros.Length > 0)
            {
                if (Filtros == null)
                    Filtros = new FiltroObjeto();

                Filtros.Add(filtros);
            }
        }

        public void AdicionarFiltro(Comparador comparador, params Parametro[] parametros)
        {
            AdicionarFiltro(new[]
                { new FiltroParametros { Comparador = comparador, Parametros = parametros } });
        }
        
        public class Filtro
        {
            /// <summary>
            /// Maps JSON field name to comparator text to value; it is not serialized itself.
            /// </summary>
            [JsonIgnore]
            public Dictionary<string, Dictionary<string, object>> FiltroBase { get; set; }

            /// <summary>
            /// Walks every public property of every sample object. It uses the first constructor
            /// argument of the property's first attribute as the field name and the property's
            /// value as the operand. Properties with no attribute or a null value add nothing, but
            /// non-nullable value types always add, even at 0. Example: a sample with
            /// [JsonProperty("id")] long? Id = 5 gives FiltroBase["id"][comparator description] =
            /// 5. The same comparator given twice on one field makes Dictionary.Add throw
            /// ArgumentException.
            /// </summary>
            public FiltroObjeto Add(params FiltroParametros[] filtros)
            {
                foreach (var filtro in filtros)
                {
                    foreach (var parametro in filtro.Parametros)
                    {
                        foreach (System.Reflection.PropertyInfo propriedade in parametro.GetType().GetProperties())
                        {
                            IEnumerable<CustomAttributeData> customAttributes = propriedade.CustomAttributes;
                            foreach (CustomAttributeData attribute in customAttributes)
                            {
                                foreach (System.Reflection.CustomAttributeTypedArgument argumento in attribute.ConstructorArguments)
                                {
                                    object valorCampo = propriedade.GetValue(parametro);
                                    if (valorCampo == null)
                                        break;

                                    if (FiltroBase == null)
                                        FiltroBase = new Dictionary<string, Dictionary<string, object>>();

                                    string campo = argumento.Value.ToString();
                                    if (FiltroBase.ContainsKey(campo) == false)
                                        FiltroBase.Add(campo, new Dictionary<string, object>());

                                    FiltroBase[campo]
                                        .Add(filtro.Comparador.ToDescription(), valorCampo);
                                    break;
                                }

                                break;
                            }
                        }
                    }
                }

                // The cast holds when the instance was created as FiltroObjeto, as AdicionarFiltro
                // does, so callers can keep chaining.
                return (FiltroObjeto)this;
            }
        }

        public class FiltroParametros
        {
            public Comparador Comparador { get; set; }
            public Parametro[] Parametros { get; set; }
        }
    }

    /// <summary>
    /// Ao colocar o tipo Filtro em vez de herdar essa estrutura para o filtro, causa problemas na deserializacao
    /// </summary>
    public class Objeto<Parametro, Filtro, T> : Objeto<Parametro, Filtro>
        where Filtro : Objeto<Parametro, Filtro>.Filtro, new()
        where T : Objeto<Parametro, Filtro, T>
    {
        public Objeto(string nome, params Parametro[] parametros) : base(nome, parametros)
        {
        }

        /// <summary>
        /// Hides the base builder with one returning T. The cast succeeds only when the concrete
        /// class names itself as T, and a call through a base-typed reference runs the void version
        /// instead.
        /// </summary>
        public new T AdicionarParametro(params Parametro[] parametro)
        {
            base.AdicionarParametro(parametro);
            return (T)this;
        }

        public new T AdicionarOrdenacao(Expression<Func<Parametro, object>> campo)
        {
            base.AdicionarOrdenacao(campo);
            return (T)this;
        }

        public new T AdicionarAgrupamento(Expression<Func<Parametro, object>> campo)
        {
            base.AdicionarAgrupamento(campo);
            return (T)this;
        }

        public new T AdicionarFiltro(Comparador comparador, params Parametro[] parametros)
        {
            base.AdicionarFiltro(comparador, parametros);
            return (T)this;
        }

        public new T AdicionarFiltro(params FiltroParametros[] filtros)
        {
            base.AdicionarFiltro(filtros);
            return (T)this;
        }
    }

    public class Objeto<Parametro, Filtro, T, RespostaObjeto> : Objeto<Parametro, Filtro, T>
        where Filtro : Objeto<Parametro, Filtro>.Filtro, new()
        where T : Objeto<Parametro, Filtro, T, RespostaObjeto>
        where RespostaObjeto : Objeto<Parametro, Filtro, T, RespostaObjeto>.Resposta
    {
        public Objeto(string nome, params Parametro[] parametros) : base(nome, parametros)
        {
        }

        /// <summary>
        /// Sends this query as a RetornarObjetos action to the configured IP and port through a new
        /// RepControlIdFace, and reads the reply as RespostaObjeto.
        /// </summary>
        public Parametro[] Get(ConfiguracaoConexao configuracao)
        {
            RepControlIdFace repControlIdFace = new RepControlIdFace(configuracao);
            var parametros = repControlIdFace
                .RetornarRespostaConexao<RespostaObjeto>(configuracao.Conexao.Ip, AcaoConexao.RetornarObjetos,
                    configuracao.Conexao.Porta, this);

            // A null reply surfaces here as an exception instead of reaching the caller as a null
            // array.
            if (parametros == null)
                throw new Exception("RetornarRespostaConexao retornou null");

            return parametros.Objetos;
        }
        
        /// <summary>
        /// Excluded from JSON mapping; Get hands back whatever array it holds.
        /// </summary>
        public class Resposta
        {
            [JsonIgnore] public Parametro[] Objetos { get; set; }
        }
    }
}
