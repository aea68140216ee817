using System.ComponentModel;

namespace Dalririo.Ponto.Rep.Infra.Extensions
{
    public static class Extensions
    {
        /// <summary>
        /// The enum value's [Description], or its name when it has none.
        /// </summary>
        public static string ToDescription(this System.Enum valor)
        {
            var campo = valor.GetType().GetField(valor.ToString());
            var atributos = campo == null ? new DescriptionAttribute[0] : (DescriptionAttribute[])campo.GetCustomAttributes(typeof(DescriptionAttribute), false);
            return atributos.Length > 0 ? atributos[0].Description : valor.ToString();
        }
    }
}
