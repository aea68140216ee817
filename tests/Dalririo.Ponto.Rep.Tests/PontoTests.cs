/*
 * Checks helpers of the core entities: Marcacao keeps its date as a yyyyMMdd long and its time as
 * an hour.minute decimal, and ControleVersao turns a version string into a comparable decimal. It
 * also covers the long and DateTime? conversion extensions, GroupByFirst, and the key-based
 * equality of Marcacao and FuncionarioFoto.
 */
using System;
using System.Linq;
using Dalririo.Ponto.Domain.Core.Entities;
using Dalririo.Ponto.Domain.Core.Extensions;
using Xunit;

namespace Dalririo.Ponto.Rep.Tests
{
    /// <summary>
    /// Helpers of the core entities (001).
    /// </summary>
    public class PontoTests
    {
        [Fact]
        public void Data_e_hora_da_batida_ida_e_volta_e_data_invalida_nula()
        {
            // 9:30:45 splits into 20260307 and 9.30; building it back from those parts drops the
            // seconds.
            var marcacao = new Marcacao { DataHoraBatida = new DateTime(2026, 3, 7, 9, 30, 45) };

            Assert.Equal((20260307L, 9.30M), (marcacao.DataBatida, marcacao.HoraBatida));
            Assert.Equal(new DateTime(2026, 3, 7, 9, 30, 0), marcacao.DataHoraBatida);
            // Month 13 is not a valid date, so DataHoraBatida is null instead of throwing.
            Assert.Null(new Marcacao { DataBatida = 20261301, HoraBatida = 8 }.DataHoraBatida);
            Assert.Null(new Marcacao { DataHoraBatida = null }.DataHoraBatida);
        }

        [Fact]
        public void Versao_formatada_e_datas_numericas()
        {
            Assert.Equal(17.02M, new ControleVersao { Versao = "17.02" }.VersaoFormatada);
            // "17.05.10" ranks above "17.05.9", so the third part is compared by number, not as
            // text.
            Assert.True(new ControleVersao { Versao = "17.05.10" }.VersaoFormatada > new ControleVersao { Versao = "17.05.9" }.VersaoFormatada);
            Assert.Equal(new DateTime(2024, 3, 15), 20240315L.ToDateTime());
            // Zero and an invalid month both give null, and a null date converts back to 0.
            Assert.Null(0L.ToDateTime());
            Assert.Null(20241340L.ToDateTime());
            Assert.Equal(20240315L, ((DateTime?)new DateTime(2024, 3, 15)).ToLong());
            Assert.Equal(0L, ((DateTime?)null).ToLong());
        }

        [Fact]
        public void Primeiro_de_cada_chave_e_igualdade_pela_chave()
        {
            // The key is company, employee, date and hour; NSR is not part of it, so primeira and
            // repetida are equal.
            var primeira = new Marcacao { Empresa = 1, Funcionario = 101, DataBatida = 20260301, HoraBatida = 8, Nsr = 1 };
            var repetida = new Marcacao { Empresa = 1, Funcionario = 101, DataBatida = 20260301, HoraBatida = 8, Nsr = 2 };
            var outra = new Marcacao { Empresa = 1, Funcionario = 102, DataBatida = 20260301, HoraBatida = 8, Nsr = 3 };

            // GroupByFirst keeps the first item of each key in input order: NSR 1, then NSR 3.
            Assert.Equal(new long[] { 1, 3 }, new[] { primeira, repetida, outra }.GroupByFirst(m => m).Select(m => m.Nsr));
            Assert.Equal(primeira, repetida);
            Assert.Equal(primeira.GetHashCode(), repetida.GetHashCode());
            Assert.NotEqual(primeira, outra);
            // LocalFoto is not part of the key, so different files still compare equal.
            Assert.Equal(new FuncionarioFoto { Empresa = 1, Estabelecimento = 1, Matricula = 101, LocalFoto = "a.jpg" }, new FuncionarioFoto { Empresa = 1, Estabelecimento = 1, Matricula = 101, LocalFoto = "b.jpg" });
            Assert.NotEqual(new FuncionarioFoto { Empresa = 1, Estabelecimento = 1, Matricula = 101 }, new FuncionarioFoto { Empresa = 1, Estabelecimento = 1, Matricula = 102 });
            // Company and establishment are compared as separate fields, so swapping their values
            // gives a different key.
            Assert.NotEqual(new FuncionarioFoto { Empresa = 1, Estabelecimento = 2, Matricula = 101 }, new FuncionarioFoto { Empresa = 2, Estabelecimento = 1, Matricula = 101 });
        }
    }
}
