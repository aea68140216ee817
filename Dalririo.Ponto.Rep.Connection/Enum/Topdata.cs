/*
 * Two options valued 0 and 1, so unassigned fields default to Bio.
 */
namespace Dalririo.Ponto.Rep.Connection.Enum
{
    public enum Topdata
    {
        Bio,
        InnerPlus
    }
}
