/*
 * Kinds of clock action; MarcacaoService records collections as ColetaMarcacao, cast to int.
 */
using System;

namespace Dalririo.Ponto.Rep.Domain.Enum
{
    public enum TipoAcaoRep
    {
        Conexao,
        EnvioDataHora,
        EnvioEmpresa,
        EnvioFuncionario,
        ColetaMarcacao,
        FinalizaConexao
    }
}
