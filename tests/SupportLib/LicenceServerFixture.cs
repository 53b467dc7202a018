using System;
using System.Configuration;
using System.Diagnostics;
using System.IO;
using System.Reflection;
using System.Threading;
using SupportLib;
using Xunit;

namespace Tests.SupportLib
{
    [CollectionDefinition("SupportLib")]
    public class SupportLibCollection : ICollectionFixture<LicenceServerFixture>
    {
    }

    /// <summary>
    /// Starts the licence-server stand-in (stubs/LicenseServer) on a free port of 127.0.0.1 and points
    /// SupportLib's LicenseServerUrl setting at it before anything opens the user area.
    /// </summary>
    public class LicenceServerFixture : IDisposable
    {
        private readonly Process _server;

        public LicenceServerFixture()
        {
            string exe = Path.Combine(Path.GetDirectoryName(typeof(LicenceServerFixture).Assembly.Location), "LicenseServer.exe");
            var start = new ProcessStartInfo("mono", "\"" + exe + "\" --port 0")
            {
                UseShellExecute = false,
                RedirectStandardOutput = true
            };
            _server = Process.Start(start);
            string line = _server.StandardOutput.ReadLine() ?? "";
            Url = line.Substring(line.IndexOf("http://", StringComparison.Ordinal));
            new Thread(() => _server.StandardOutput.ReadToEnd()) { IsBackground = true }.Start();

            var settings = (SettingsBase)typeof(UserAreaFunctions).Assembly.GetType("SupportLib.SupportLibConf")
                .GetProperty("Default", BindingFlags.Public | BindingFlags.Static).GetValue(null, null);
            settings["LicenseServerUrl"] = Url;
            UserAreaFunctions.UserAreaLocalization.Localization = "cn";
        }

        public string Url { get; private set; }

        public void Dispose()
        {
            if (!_server.HasExited)
                _server.Kill();
            _server.Dispose();
        }
    }
}
