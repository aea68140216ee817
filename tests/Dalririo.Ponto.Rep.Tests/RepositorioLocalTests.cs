using System.Linq;
using Dalririo.Ponto.Rep.Repository.Repositories;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    public class RepositorioLocalTests
    {
        public RepositorioLocalTests() => Banco.Limpar();

        [Fact]
        public void Versao_lida_do_APO900()
        {
            Banco.Executar("INSERT INTO APO900 (VER_DT_VERSAO, VER_NUM_VERSAO) VALUES (@p0, @p1)", 20240101, "17.05.1");
            var versao = new VersaoRepository().RetornarVersaoAtual().Result;
            Assert.Equal(17.051M, versao.VersaoAtual);
        }
    }
}
