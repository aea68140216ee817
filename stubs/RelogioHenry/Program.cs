// Stand-in for a Henry clock: mono RelogioHenry.exe <porta> <arquivo.json> [usuario senha]
using System;
using System.Threading;

namespace RelogioHenry
{
    public static class Program
    {
        public static void Main(string[] args)
        {
            var servidor = new ServidorHenry(args[1], args.Length > 3 ? args[2] : null, args.Length > 3 ? args[3] : null);
            servidor.Iniciar(int.Parse(args[0]));
            Console.WriteLine($"Relógio Henry ({(args.Length > 3 ? "hexa" : "prisma")}) em 127.0.0.1:{servidor.Porta}");
            Thread.Sleep(Timeout.Infinite);
        }
    }
}
