/*
 * Two options valued 0 and 1, so unassigned fields default to Hexa.
 */
namespace Dalririo.Ponto.Rep.Connection.Enum
{
    public enum Henry
    {
        Hexa,
        Prisma
    }
}
