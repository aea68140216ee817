// Stand-in for the TopData Inner Rep Plus SDK (Sdk_Inner_Rep.InnerRepPlusSDK), which can't be had
// here: the members the project calls, working on the simulated clock's data file.
namespace Sdk_Inner_Rep
{
    /// <summary>
    /// Forwards each call to a helper of its base class; employees and PIS numbers are staged
    /// locally until an Enviar call sends them.
    /// </summary>
    public class InnerRepPlusSDK : InnerPlusSimulado
    {
        public enum ParametrosComunicacao { Sucesso = 0, SemComunicacao = 1 }
        public enum InclusaoEmpregado { Sucesso = 0, PisInvalido = 1 }

        public void InicializarListaEmpregados() => Lista.Clear();

        public int IncluirEmpregadosLista(string nome, string pis, string cartaoBarras, string cartaoProx, string teclado, string nomeExibicao, string senha, bool verificarBiometria)
            => IncluirNaLista(nome, pis, cartaoBarras, cartaoProx, teclado, nomeExibicao, senha, verificarBiometria);

        public int EnviarListaIndividualEmpregados() => EnviarLista();
        public void InicializarListaPisEmpregadosExclusao() => ListaExclusao.Clear();

        public int IncluirPisEmpregadoListaExclusao(string pis)
        {
            ListaExclusao.Add(pis);
            return Sucesso;
        }

        public int EnviarListaExclusaoEmpregados() => EnviarExclusao();
        public int SolicitarListaEmpregados() => SolicitarUsuarios();
        public int LerQuantidadeEmpregados() => QuantidadeUsuarios;
        public int LerPosicaoEmpregado(int posicao) => LerUsuario(posicao);
        public string LerPis() => Atual.Pis;
        public string LerNumUltimoNsr() => Ler(r => r.UltimoNsr.ToString());
    }
}
