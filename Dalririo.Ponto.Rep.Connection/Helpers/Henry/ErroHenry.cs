using System.ComponentModel;

namespace Dalririo.Ponto.Rep.Connection.Helpers.Henry
{
    /// <summary>
    /// Error codes a Henry clock answers in the third field of its reply (0 is success).
    /// </summary>
    public enum ErroHenry
    {
        [Description("Não há dados")]
        SemDados = 1,
        [Description("Comando desconhecido")]
        ComandoDesconhecido = 10,
        [Description("Tamanho do pacote inválido")]
        TamanhoPacoteInvalido = 11,
        [Description("Parâmetros informados inválidos")]
        ParametrosInvalidos = 12,
        [Description("Erro de checksum")]
        ErroChecksum = 13,
        [Description("Usuário não cadastrado")]
        UsuarioNaoCadastrado = 22,
        [Description("Usuário ou senha de autenticação inválidos")]
        AutenticacaoInvalida = 30,
        [Description("Comando exige autenticação")]
        NaoAutenticado = 31
    }
}
