using System.ComponentModel;

namespace Dalririo.Ponto.Rep.Connection.Enum
{
    /// <summary>
    /// Filter operators of the clock's object queries; the description is the operator sent.
    /// </summary>
    public enum Comparador
    {
        [Description("=")]
        Igual
    }
}
