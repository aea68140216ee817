// Example: Mensagem.Mostrar for each title and for an exception with an inner one.
// xvfb-run mono ExemploMensagem.exe   (each box waits for OK)
using System;
using Dalririo.Ponto.Rep.Configurador.Utils;

Mensagem.Mostrar(Mensagem.Titulo.Apresentacao, "Relógios configurados.");
Mensagem.Mostrar(Mensagem.Titulo.Alerta, "O relógio 1 não respondeu.", "Verifique a rede.");
Mensagem.Mostrar(Mensagem.Titulo.Erro, "Não foi possível salvar.");
Mensagem.Mostrar(new InvalidOperationException("Falha ao gravar a configuração", new TimeoutException("O banco não respondeu")), "Erro ao salvar");
