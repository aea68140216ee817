/*
 * Henry device models, numbered explicitly from zero.
 */
namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum Henry
    {
        Hexa = 0,
        Prisma = 1
    }
}
