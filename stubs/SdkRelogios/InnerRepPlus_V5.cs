// Stand-in for the TopData Inner Rep Plus v5 SDK (Sdk_Inner_Rep.InnerRepPlus_V5), which can't be
// had here: the members the project calls, working on the simulated clock's data file. Users are
// keyed by CPF on this model.
namespace Sdk_Inner_Rep
{
    public class InnerRepPlus_V5 : InnerPlusSimulado
    {
        public enum InclusaoFuncionario { Sucesso = 0, CpfInvalido = 1 }

        public void InicializarListaFuncionarios() => Lista.Clear();

        public int IncluirFuncionariosLista(string nome, string cpf, string cartaoBarras, string cartaoProx, string teclado, string nomeExibicao, string senha, bool verificarBiometria)
            => IncluirNaLista(nome, cpf, cartaoBarras, cartaoProx, teclado, nomeExibicao, senha, verificarBiometria);

        public int EnviarListaIndividualFuncionarios() => EnviarLista();
        public void InicializarListaCpfFuncionariosExclusao() => ListaExclusao.Clear();

        public int IncluirCpfFuncionarioListaExclusao(string cpf)
        {
            ListaExclusao.Add(cpf);
            return Sucesso;
        }

        public int EnviarListaExclusaoFuncionarios() => EnviarExclusao();
        public int SolicitarListaFuncionarios() => SolicitarUsuarios();
        public int LerQuantidadeFuncionarios() => QuantidadeUsuarios;
        public int LerPosicaoFuncionario(int posicao) => LerUsuario(posicao);
        public string LerCPF() => Atual.Pis;
    }
}
