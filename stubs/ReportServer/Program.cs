// Stands in for a report server machine: starts the report server and the product's web
// service stand-ins on 127.0.0.1 and serves until the process is ended.
using System;
using System.Threading;

namespace ReportServer
{
    public static class Program
    {
        /// <summary>ReportServer.exe [--port 8080] [--web-service-port 80 (0: none)] [--domain-account]</summary>
        public static int Main(string[] args)
        {
            int port = 8080, webServicePort = 80;
            bool domainAccount = false;
            for (int i = 0; i < args.Length; i++)
            {
                switch (args[i])
                {
                    case "--port": port = int.Parse(args[++i]); break;
                    case "--web-service-port": webServicePort = int.Parse(args[++i]); break;
                    case "--domain-account": domainAccount = true; break;
                    default:
                        Console.Error.WriteLine("usage: ReportServer.exe [--port N] [--web-service-port N] [--domain-account]");
                        return 2;
                }
            }
            using (var host = new ReportServerHost(port, webServicePort, domainAccount))
            {
                host.Start();
                Console.WriteLine("Report server on http://127.0.0.1:{0}/ReportServer{1}", port,
                    webServicePort > 0 ? ", web service on http://127.0.0.1:" + webServicePort + "/ZENTAVIOWebService" : "");
                Thread.Sleep(Timeout.Infinite);
            }
            return 0;
        }
    }
}
