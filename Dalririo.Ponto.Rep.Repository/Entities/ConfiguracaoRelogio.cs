using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Infra;

namespace Dalririo.Ponto.Rep.Repository.Entities
{
    public class ConfiguracaoRelogio
    {
        /// <summary>
        /// Nome referente a tabela no banco.
        /// </summary>
        public const string NomeTabela = "APO001";

        /// <summary>
        /// Linha de codigo referente ao codigo do rep.
        /// </summary>
        public virtual decimal Codigo { get; set; }

        /// <summary>
        /// Linha de código que é referente ao fabricante do rep.
        /// </summary>
        public virtual string Fabricante { get; set; }

        /// <summary>
        /// Linha de código que é referente ao modelo do rep.
        /// </summary>
        public virtual string Modelo { get; set; }

        /// <summary>
        /// Linha de código que é referente a ip da rep.
        /// </summary>
        public virtual string Ip { get; set; }

        /// <summary>
        /// Linha de código que é referente a porta do rep.
        /// </summary>
        public virtual decimal Porta { get; set; }

        /// <summary>
        /// Linha de código que é referente ao local de instalação do rep.
        /// </summary>
        public virtual string Local { get; set; }

        /// <summary>
        /// Linha de código que é referente ao numero de serie inserido no rep.
        /// </summary>
        public virtual decimal Nsr { get; set; }

        /// <summary>
        /// Linha de código que é referente ao numero de fabricação do rep.
        /// </summary>
        public virtual decimal NumeroSerie { get; set; }

        /// <summary>
        /// Linha de código que é referente ao código da empresa no rep.
        /// </summary>
        public virtual decimal Empresa { get; set; }

        /// <summary>
        /// Linha de código que é referente ao usuário do rep.
        /// </summary>
        public virtual string Usuario { get; set; }

        /// <summary>
        /// Linha de código que é referente a senha do rep.
        /// </summary>
        public virtual string Senha { get; set; }

        /// <summary>
        /// Linha de código que é referente ao código do modelo de rep.
        /// </summary>
        public virtual char TipoRep { get; set; }

        /// <summary>
        /// Linha de código que informa se o rep irá gravar um log ou não.
        /// </summary>
        public virtual char GravarLog { get; set; }

        /// <summary>
        /// The CPF is passed in rather than read from this entity.
        /// </summary>
        public virtual ConfiguracaoConexao RetornarConfiguracaoConexao(string cpf = null)
        {
            // Formatting is stripped before parsing; null becomes "0", and a value that still
            // fails to parse leaves 0.
            long.TryParse(Utils.RetiraFormatacao(cpf ?? "0"), out long cpfResponsavel);

            // Decimal columns are cast to long and int; fractional parts are dropped.
            return new ConfiguracaoConexao
            {
                Codigo = (long)Codigo,
                Nsr = (long)Nsr,
                NumeroSerie = (long)NumeroSerie,
                Relogio = new ConfiguracaoConexao.ConfiguracaoRelogio
                {
                    Empresa = (long)this.Empresa,
                    Fabricante = this.Fabricante,
                    Local = this.Local,
                    Modelo = this.Modelo,
                    GravarLog = this.GravarLog
                },
                Conexao = new ConfiguracaoConexao.Comunicacao
                {
                    Cpf = cpfResponsavel,
                    Ip = this.Ip,
                    Porta = (int)this.Porta,
                    Senha = this.Senha,
                    Usuario = this.Usuario
                }
            };
        }
    }
}
