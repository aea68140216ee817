/*
 * Registration types, numbered from 1: Cnpj=1, Cei=2, Cpf=3.
 */
namespace Dalririo.Ponto.Rep.Domain.Core.Enums
{
    public enum TipoInscricao
    {
        Cnpj = 1,
        Cei,
        Cpf
    }
}
