// Stand-in: the calls the two Inner Rep Plus SDK stand-ins (InnerRepPlusSDK, InnerRepPlus_V5) share.
namespace Sdk_Inner_Rep
{
    public abstract class InnerPlusSimulado : InnerSimulado
    {
        public enum HorarioVerao { Sucesso = 0, DataInvalida = 1 }
        public enum ResultadoComunicacaoEnum { Sucesso = 0, SemComunicacao = 1 }
        public enum CadastroEmpregador { Sucesso = 0, DadosInvalidos = 1 }
        public enum ConfigInnerRep { Sucesso = 0, LocalInvalido = 1 }

        public int DefinirParametrosComunicacao(string cpf, string ip, string senha, int ping) => Definir(ip, senha);

        /// <summary>
        /// The port is ignored in this stub, which finds the clock by IP alone; the real SDK sets
        /// the port it connects on.
        /// </summary>
        public int DefinirPortaComunicacao(int porta) => Sucesso;

        public int DefinirHorarioVeraoSemMinutos(int diaInicio, int mesInicio, int anoInicio, int diaFim, int mesFim, int anoFim)
        {
            Verao = DataVerao(diaInicio, mesInicio, anoInicio) + "-" + DataVerao(diaFim, mesFim, anoFim);
            return Sucesso;
        }

        public int EnviarHorarioVerao() => EnviarVerao();
        public int EnviarRelogio() => EnviarHorario();
        public int LerStatusPapel() => LerPapel();

        public int DefinirEmpregador(string razaoSocial, string inscricao, string cei, int tipo)
        {
            if (string.IsNullOrWhiteSpace(razaoSocial) || string.IsNullOrWhiteSpace(inscricao))
                return (int)CadastroEmpregador.DadosInvalidos;
            Empregador = new SdkRelogios.EmpregadorRelogio { RazaoSocial = razaoSocial, Inscricao = inscricao, Cei = cei, Tipo = tipo };
            return Sucesso;
        }

        public int DefinirLocal(string local)
        {
            Local = local;
            return Sucesso;
        }

        public int EnviarEmpregador() => EnviarEmpregadorLocal();
        public string LerNome() => Atual.Nome;
        public string LerNomeExibicao() => Atual.NomeExibicao;
        public string LerSenha() => Atual.Senha;
        public string LerVerificarBiometria() => Atual.Biometria ? "1" : "0";
        public string LerCartaoBarras() => Atual.Cartao;
        public string LerCartaoProx() => Atual.CartaoProx;
        public string LerTeclado() => Atual.Teclado;
        public int SolicitarRegistrosNsr(int nsr) => SolicitarRegistros(nsr);
        public int ReceberRegistro() => ReceberProximo();
        public string LerRegistro() => RegistroAtual;
        public void FinalizarLeituraRegistros() => FinalizarRegistros();
        public string LerVersaoFirmware() => Ler(r => r.Firmware);
        public string LerNumeroSerie() => Ler(r => r.NumeroSerie);
    }
}
