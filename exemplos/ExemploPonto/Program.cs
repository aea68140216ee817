// Example: the core entities' helpers. mono ExemploPonto.exe
using System;
using System.Linq;
using Dalririo.Ponto.Domain.Core.Entities;
using Dalririo.Ponto.Domain.Core.Extensions;

var marcacao = new Marcacao { Empresa = 1, Estabelecimento = 1, Funcionario = 101, DataHoraBatida = new DateTime(2026, 12, 1, 8, 5, 0) };
// Prints DataBatida and HoraBatida next to DataHoraBatida so that the split of the one timestamp
// can be compared with the whole.
Console.WriteLine($"Batida: DataBatida={marcacao.DataBatida} HoraBatida={marcacao.HoraBatida} -> {marcacao.DataHoraBatida:dd/MM/yyyy HH:mm}");
Console.WriteLine($"Versão 17.05.1 -> {new ControleVersao { Versao = "17.05.1" }.VersaoFormatada}");
Console.WriteLine($"20261201 -> {20261201L.ToDateTime():dd/MM/yyyy}");

// The two marcacoes differ only in Nsr, so the printed count shows whether GroupByFirst treats
// them as one.
var repetidas = new[] { marcacao, new Marcacao { Empresa = 1, Estabelecimento = 1, Funcionario = 101, DataHoraBatida = new DateTime(2026, 12, 1, 8, 5, 0), Nsr = 9 } };
// repetidas.Length is 2; the first number is how many groups GroupByFirst returns.
Console.WriteLine($"GroupByFirst: {repetidas.GroupByFirst(m => m).Count()} de {repetidas.Length} batidas");
