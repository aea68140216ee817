/*
 * Holds the base address that each licence service prefixes to its paths.
 */
using System.Net.Http;

namespace Dalririo.Licencas
{
	public struct Urls
	{
		public static string BaseUrl = "https://api.licencas.example/licenca";
	}
}
