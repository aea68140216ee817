/*
 * Models a device query serialized as an object name with values, limit, offset, order, group and
 * a where filter. Each generic layer adds one ability. The base layer keeps values and turns
 * property selectors into JSON field names. The next builds the filter from sample objects by
 * reflection. The third returns T from every builder for fluent chaining. The last sends the query
 * through RepControlIdFace and returns the typed reply's objects. ToJson leaves out any part still
 * null.
 */
using System;
using Dalririo.Ponto.Rep.Infra.Extensions;
using System.Collections.Generic;
using System.Linq.Expressions;
using System.Reflection;
using Dalririo.Ponto.Rep.Connection.Enum;
using Dalririo.Ponto.Rep.Domain.Entities;
using Newtonsoft.Json;

namespace Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio
{
    public class Objeto<Parametro>
    {
        [JsonProperty("object")] public string NomeObjeto { get; }
        
        [JsonProperty("values")]
        public Parametro[] Parameters
        {
            // Builds a fresh array from ParametersList on each read; null until something is
            // added, so "values" disappears from the JSON instead of being empty.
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
        /// Backing list for "values"; the serializer ignores it and writes the array copy.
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
            // An empty call keeps the list null; otherwise items are appended in call order.
            if (parametro.Length > 0)
            {
                if (ParametersList == null)
                    ParametersList = new List<Parametro>();

                ParametersList.AddRange(parametro);
            }
        }

        public void AdicionarOrdenacao(Expression<Func<Parametro, object>> campo)
        {
            // Replaces any earlier ordering: p => p.Nome over [JsonProperty("name")] sets order to
            // ["name"], and a second call keeps only its own field.
            Order = AdicionarCampo(campo);
        }

        public void AdicionarAgrupamento(Expression<Func<Parametro, object>> campo)
        {
            Group = AdicionarCampo(campo);
        }

        /// <summary>
        /// Uses the first constructor argument of the first attribute on the selected property as
        /// the JSON field name. A value-type property is boxed in a Convert node, whose operand is
        /// the property. Returns null when the property has no attribute.
        /// </summary>
        private string[] AdicionarCampo(Expression<Func<Parametro, object>> campo)
        {
            var membro = (campo.Body is UnaryExpression conversao ? conversao.Operand : campo.Body) as MemberExpression;
            IEnumerable<CustomAttributeData> customAttributes =
                (membro.Member as System.Reflection.PropertyInfo).CustomAttributes;
            // The search stops after the first attribute; if that one takes no constructor
            // argument, null is returned even when later attributes have one.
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
    /// Adds the "where" filter; FiltroObjeto derives from the nested Filtro and needs a
    /// parameterless constructor for lazy creation.
    /// </summary>
    public class Objeto<Parametro, FiltroObjeto> : Objeto<Parametro>
        where FiltroObjeto : Objeto<Parametro, FiltroObjeto>.Filtro, new()
    {
        public Objeto(string nome, params Parametro[] parametros) : base(nome, parametros)
        {
        }

        [JsonProperty("where")] public FiltroObjeto Filtros { get; set; }

        /// <summary>
        /// Nothing happens on an empty call, so "where" stays null and omitted until a filter is
        /// given.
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
            /// Nested map of field name to comparator text to value, not serialized directly.
            /// </summary>
            [JsonIgnore]
            public Dictionary<string, Dictionary<string, object>> FiltroBase { get; set; }

            /// <summary>
            /// Scans every public property of each sample object. The first constructor argument of
            /// its first attribute becomes the field name and the property value the operand.
            /// Properties lacking an attribute or holding null are skipped, but non-nullable value
            /// types are always added, even at 0. Example: [JsonProperty("id")] long? Id = 5 yields
            /// FiltroBase["id"][comparator description] = 5. Repeating a comparator on one field
            /// throws ArgumentException from Dictionary.Add.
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
                                foreach (System.Reflection.CustomAttributeTypedArgument argumento in attribute
                                    .ConstructorArguments)
                                {
                                    object valorCampo = propriedade.GetValue(parametro);
                                    // A null value skips the property before any dictionary is
                                    // created, so no empty field entry is left.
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

                // The cast works when the instance was made as FiltroObjeto, as AdicionarFiltro
                // creates it.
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
        /// Hides the base builder with a T-returning one. The cast works only if the concrete class
        /// passes itself as T, and calls through a base-typed reference reach the void version.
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
        /// Creates a RepControlIdFace for the configuration, sends this query as a RetornarObjetos
        /// action to its IP and port, and returns Objetos from the RespostaObjeto reply.
        /// </summary>
        public Parametro[] Get(ConfiguracaoConexao configuracao)
        {
            var repControlIdFace = new RepControlIdFace(configuracao);
            return repControlIdFace
                .RetornarRespostaConexao<RespostaObjeto>(configuracao.Conexao.Ip, AcaoConexao.RetornarObjetos,
                    configuracao.Conexao.Porta, this).Objetos;
        }
        
        /// <summary>
        /// Ignored by JSON mapping; Get returns the array it holds.
        /// </summary>
        public class Resposta
        {
            [JsonIgnore] public Parametro[] Objetos { get; set; }
        }
    }
}
