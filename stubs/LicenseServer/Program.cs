// Stands in for the licence web service ("user area") that SupportLib's WebServiceFunctions calls.
// It listens on 127.0.0.1 only, answers the client's GET probe with 200 and refuses every call:
// it holds no users and issues no sale, hardware id or licence.
using System;
using System.Net;
using System.Net.Sockets;
using System.Threading;

namespace LicenseServer
{
    internal static class Program
    {
        public const int DefaultPort = 1011;

        private static int Main(string[] args)
        {
            int port = DefaultPort;
            for (int i = 0; i < args.Length; i++)
            {
                if (args[i] == "--port" && i + 1 < args.Length && int.TryParse(args[i + 1], out port) && port >= 0)
                {
                    i++;
                    continue;
                }

                Console.Error.WriteLine("usage: LicenseServer.exe [--port N]   (N = 0 picks a free port; default {0})", DefaultPort);
                return 1;
            }

            if (port == 0)
                port = FreePort();

            var service = new RefusingService();
            using (var listener = new HttpListener())
            {
                string prefix = string.Format("http://127.0.0.1:{0}/", port);
                listener.Prefixes.Add(prefix);
                listener.Start();
                Console.WriteLine("Listening on {0}", prefix.TrimEnd('/'));

                while (listener.IsListening)
                {
                    HttpListenerContext context = listener.GetContext();
                    ThreadPool.QueueUserWorkItem(_ => service.Handle(context));
                }
            }

            return 0;
        }

        private static int FreePort()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            return port;
        }
    }
}
