/*
 * Two options valued 0 and 1, so unassigned fields default to IdClass.
 */
namespace Dalririo.Ponto.Rep.Connection.Enum
{
    public enum ControlId
    {
        IdClass,
        IdX
    }
}
