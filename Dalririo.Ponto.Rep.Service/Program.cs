using System.ServiceProcess;

namespace Dalririo.Ponto.Rep.Service
{
    public static class Program
    {
        /// <summary>
        /// Runs as a service; with the argument "test" (one cycle, local repositories) or "saas"
        /// (the service's own start, blocking) it runs that first cycle and ends with it.
        /// </summary>
        public static void Main(string[] args)
        {
            if (args.Length == 0)
            {
                ServiceBase.Run(new Rep());
                return;
            }

            var rep = new Rep();
            if (args[0].ToLower() == "saas")
                rep.TestSaas();
            else
                rep.Test();
        }
    }
}
