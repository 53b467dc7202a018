using System;
using System.Configuration;
using System.Net;
using System.Net.Sockets;
using System.Reflection;
using System.Threading;
using SupportLib;

namespace System.Runtime.CompilerServices
{
    [AttributeUsage(AttributeTargets.Method, AllowMultiple = false)]
    internal sealed class ModuleInitializerAttribute : Attribute
    {
    }
}

namespace Tests.SupportLib
{
    /// <summary>
    /// Before any test runs, starts the licence-server stand-in (stubs/LicenseServer, its own Main) on a
    /// free port of 127.0.0.1 inside the test process and points SupportLib's LicenseServerUrl setting
    /// at it, so whatever test opens the user area first talks to the stand-in and never to the
    /// address the setting names by default.
    /// </summary>
    internal static class LicenceServer
    {
        public static string Url { get; private set; }

        [System.Runtime.CompilerServices.ModuleInitializer]
        internal static void Start()
        {
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            int port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            Url = "http://127.0.0.1:" + port;

            MethodInfo main = Assembly.Load("LicenseServer").EntryPoint;
            new Thread(() => main.Invoke(null, new object[] { new[] { "--port", port.ToString() } })) { IsBackground = true }.Start();
            for (int i = 0; i < 50 && !Answers(Url); i++)
                Thread.Sleep(100);

            var settings = (SettingsBase)typeof(UserAreaFunctions).Assembly.GetType("SupportLib.SupportLibConf")
                .GetProperty("Default", BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
            settings["LicenseServerUrl"] = Url;
            UserAreaFunctions.UserAreaLocalization.Localization = "cn";
        }

        private static bool Answers(string url)
        {
            try
            {
                var request = (HttpWebRequest)WebRequest.Create(url);
                request.Timeout = 1000;
                using (var response = (HttpWebResponse)request.GetResponse())
                    return response.StatusCode == HttpStatusCode.OK;
            }
            catch (WebException)
            {
                return false;
            }
        }
    }
}
