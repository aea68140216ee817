using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    /// <summary>
    /// Enviado is 0, the default, and Funcionario stamps DataEnviado when it is set.
    /// </summary>
    public enum StatusEnvioRep
    {
        Enviado,
        Pendente,
        NaoEnviado,
        Falha,
        SUCESSO = Enviado,
        ERRO = Falha,
        Ativa = Enviado,
        NaoEnviada = NaoEnviado
    }
}
