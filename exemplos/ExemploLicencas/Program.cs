// Example: the licence library against a server (the stand-in in stubs/ServidorLicencas).
// mono ExemploLicencas.exe http://127.0.0.1:5080/licenca
using System;
using System.Net.Http;
using Dalririo.Licencas;
using Dalririo.Licencas.Dto;
using Dalririo.Licencas.Services;

Urls.BaseUrl = args.Length > 0 ? args[0] : "http://127.0.0.1:5080/licenca";
// One HttpClient is shared by all three services below.
var cliente = new HttpClient();

// The ?. operators let a null result print with empty fields instead of throwing.
void Mostrar(string acao, Result resultado) => Console.WriteLine($"{acao}: válido={resultado?.IsValid} mensagem={resultado?.Message}");

// Each call is awaited before the next one starts, so the requests go out one after another, in
// this order.
Mostrar("Busca Wacesso", await new LicencaWacessoService(cliente).BuscarLicencaAsync(123456));
Mostrar("Registro Wpe", await new LicencaWpeService(cliente).RegistrarLicencaAsync(123456, 12345678000199, "usuario@exemplo", "senha"));
var versao = await new VersaoSistemaService(cliente).BuscarVersaoAsync("WPE");
Mostrar("Versão WPE", versao);
// When Data is null, both the release and the date print empty.
Console.WriteLine($"  {versao.Data?.Release} liberada em {versao.Data?.DataLiberacao:dd/MM/yyyy}");
