/*
 * Wraps a clock's connection configuration and exposes its trimmed fields, its model and whether
 * that model needs authentication. Derived clock classes read these values and override
 * ConexaoValida, which is false here. The constructor rewrites the IP stored on the passed
 * configuration through Utils.FormatarIp before anything reads it.
 */
using Dalririo.Ponto.Rep.Connection.Rep.iDFace.Envio;
using Dalririo.Ponto.Rep.Domain.Entities;
using Dalririo.Ponto.Rep.Infra;
using Newtonsoft.Json;
using System.Linq;

namespace Dalririo.Ponto.Rep.Connection.Rep
{
    public abstract class RepBase
    {
        protected readonly ConfiguracaoConexao ConfiguracaoConexao;
        /// <summary>
        /// A CPF of 0 means there is none. Otherwise it is left-padded with zeros to 11 digits, so
        /// 1234567890 becomes "01234567890".
        /// </summary>
        protected string Cpf => ConfiguracaoConexao.Conexao.Cpf != 0 ? ConfiguracaoConexao.Conexao.Cpf.ToString().Trim().PadLeft(11, '0') : null;
        protected string Ip => ConfiguracaoConexao.Conexao.Ip.Trim();
        protected int Porta => ConfiguracaoConexao.Conexao.Porta;
        protected string Senha => ConfiguracaoConexao.Conexao.Senha.Trim();
        protected string Usuario => ConfiguracaoConexao.Conexao.Usuario.Trim();

        public long Coletor => ConfiguracaoConexao.Codigo;
        public string Modelo => ConfiguracaoConexao.Relogio.Modelo.Trim();
        public bool Autenticacao { get; }
        public virtual bool ConexaoValida => false;

        protected long EmpresaVinculada => ConfiguracaoConexao.Relogio.Empresa;
        protected string VersaoFirmware => string.Empty;

        protected RepBase(ConfiguracaoConexao configuracaoConexao,
                          string modeloAutenticacao = "", bool enderecoCompleto = false)
        {
            ConfiguracaoConexao = configuracaoConexao;
            ConfiguracaoConexao.Conexao.Ip = Utils.FormatarIp(ConfiguracaoConexao.Conexao.Ip.Trim(), enderecoCompleto);
            // Authentication is on when the lowercased model contains modeloAutenticacao. With the
            // default empty string, any non-null model matches, and a null model gives false.
            Autenticacao = ConfiguracaoConexao.Relogio.Modelo?.ToLower().Trim().Contains(modeloAutenticacao.ToLower()) ?? false;
        }
    }
}
