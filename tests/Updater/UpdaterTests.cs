/*
 * Tests the module updater against a small HTTP server on a loopback port, run inside the test
 * process. The constructor starts a background thread. It serves each request from a table of
 * routes keyed by path and records the path and Cookie header of every request. Publish fills that
 * table with a one-module manifest and its body. RunUpdate drives an UpdatesManager until one of
 * its outcome events fires, and Requests counts the recorded hits for a path. Each test publishes
 * a module, runs the updater, then checks the outcome, the file written and how often each URL was
 * fetched.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Net;
using System.Net.Sockets;
using System.Security.Cryptography;
using System.Text;
using System.Threading;
using CyneRex.ModulesUpdater;
using Xunit;

namespace Tests.Updater
{
    public class UpdaterTests : IDisposable
    {
        private readonly HttpListener _listener = new HttpListener();
        private readonly Dictionary<string, Action<HttpListenerContext>> _routes = new Dictionary<string, Action<HttpListenerContext>>();
        private readonly List<string> _requests = new List<string>();
        private readonly string _root;
        private readonly string _localDir;

        public UpdaterTests()
        {
            // Binding to port 0 lets the OS choose a free port. The port is read back and released
            // so that HttpListener can register the same number as its prefix.
            var probe = new TcpListener(IPAddress.Loopback, 0);
            probe.Start();
            var port = ((IPEndPoint)probe.LocalEndpoint).Port;
            probe.Stop();
            _root = "http://127.0.0.1:" + port + "/";
            _listener.Prefixes.Add(_root);
            _listener.Start();
            // The serving thread is a background thread, so it cannot keep the test process alive.
            // Its loop ends when Dispose closes the listener.
            new Thread(Serve) { IsBackground = true }.Start();
            // Each test instance gets its own directory, made unique by a GUID. It is not created
            // here, so Dispose deletes it only if it exists.
            _localDir = Path.Combine(Path.GetTempPath(), "updater-" + Guid.NewGuid().ToString("N"));
        }

        public void Dispose()
        {
            _listener.Close();
            if (Directory.Exists(_localDir))
                Directory.Delete(_localDir, true);
        }

        private void Serve()
        {
            while (_listener.IsListening)
            {
                HttpListenerContext context;
                try
                {
                    // GetContext blocks until a request arrives. Closing the listener in Dispose
                    // makes it throw, and the catch then ends the thread.
                    context = _listener.GetContext();
                }
                catch (Exception)
                {
                    return;
                }
                // The test thread reads _requests in Requests and in the cookie test, so both
                // sides lock it. An entry is "path cookie". With no Cookie header the entry is the
                // path plus a trailing space.
                lock (_requests)
                    _requests.Add(context.Request.Url.AbsolutePath + " " + context.Request.Headers["Cookie"]);
                Action<HttpListenerContext> route;
                if (_routes.TryGetValue(context.Request.Url.AbsolutePath, out route))
                    route(context);
                else
                    context.Response.StatusCode = 404;
                // The response is closed after every route, including those that only set a
                // redirect.
                context.Response.Close();
            }
        }

        private static void Send(HttpListenerContext context, byte[] body)
        {
            // The body is compressed only when the client's Accept-Encoding mentions gzip, so the
            // updater receives gzip only if it asks for it.
            if ((context.Request.Headers["Accept-Encoding"] ?? "").Contains("gzip"))
            {
                var packed = new MemoryStream();
                // The GZipStream must be disposed before ToArray so that its final block is
                // flushed into packed.
                using (var gzip = new GZipStream(packed, CompressionMode.Compress))
                    gzip.Write(body, 0, body.Length);
                body = packed.ToArray();
                context.Response.AddHeader("Content-Encoding", "gzip");
            }
            context.Response.OutputStream.Write(body, 0, body.Length);
        }

        /// <summary>
        /// Produces lowercase hex, two digits per byte.
        /// </summary>
        private static string Md5(byte[] data)
        {
            using (var md5 = MD5.Create())
                return string.Concat(md5.ComputeHash(data).Select(b => b.ToString("x2")));
        }

        /// <summary>
        /// Builds the manifest by plain concatenation and replaces any earlier one. A null content
        /// leaves the module route for the test to define, for example a redirect or a delayed
        /// reply.
        /// </summary>
        private void Publish(string name, string hash, string minVersion, byte[] content)
        {
            var manifest = "<?xml version=\"1.0\" encoding=\"utf-8\"?><ArrayOfModuleInfo><ModuleInfo><Name>" + name + "</Name><Hash>" + hash +
                           "</Hash><Category>Модули</Category><Comment>тест</Comment><MinSoftwareVersion>" + minVersion +
                           "</MinSoftwareVersion></ModuleInfo></ArrayOfModuleInfo>";
            _routes["/mods/update.xml"] = c => Send(c, Encoding.UTF8.GetBytes(manifest));
            if (content != null)
                _routes["/mods/" + name] = c => Send(c, content);
        }

        /// <summary>
        /// Appending a space matches the path exactly. For example, "/mods/Module.dll " matches the
        /// entry "/mods/Module.dll mirror=7" but no longer path.
        /// </summary>
        private int Requests(string path)
        {
            lock (_requests)
                return _requests.Count(r => r.StartsWith(path + " "));
        }

        private string RunUpdate(List<string> fileUpdated = null, Action<UpdatesManager> start = null)
        {
            // SoftwareVersion 1.5 means a MinSoftwareVersion of 1.0 applies and 2.0 is skipped.
            var manager = new UpdatesManager
            {
                RemoteDir = _root + "mods",
                LocalDir = _localDir,
                SoftwareVersion = new Version(1, 5),
                UpdatesLogPath = Path.Combine(Path.GetTempPath(), "updater-tests.log")
            };
            // Whichever outcome event fires sets done. The caller waits up to 60 seconds, then
            // turns periodic mode off so that no timer keeps running after the test.
            string outcome = null;
            var done = new ManualResetEvent(false);
            manager.UpdateSuccess += (s, e) => { outcome = "success"; done.Set(); };
            manager.UpdateNotRequired += (s, e) => { outcome = "not required"; done.Set(); };
            manager.UpdateError += (s, e) => { outcome = "error"; done.Set(); };
            if (fileUpdated != null)
                manager.FileUpdated += (s, e) => fileUpdated.Add(e.Module.Name);
            (start ?? (m => m.Update()))(manager);
            Assert.True(done.WaitOne(TimeSpan.FromSeconds(60)));
            manager.SetPeriodicUpdate(false);
            return outcome;
        }

        [Fact]
        public void ModuleArrivesWithItsMd5AndASecondRunIsNotRequired()
        {
            var content = Encoding.UTF8.GetBytes("module body");
            // The hash is published in upper case while the file check uses lower case. A success
            // therefore shows that the updater accepts an upper-case hash.
            Publish("Module.dll", Md5(content).ToUpperInvariant(), "1.0", content);

            var updated = new List<string>();
            Assert.Equal("success", RunUpdate(updated));
            Assert.Equal(new[] { "Module.dll" }, updated);
            Assert.Equal(Md5(content), Md5(File.ReadAllBytes(Path.Combine(_localDir, "Module.dll"))));

            // With the file already on disk, a second run reports nothing to do. The module URL
            // has still been fetched only once in total.
            Assert.Equal("not required", RunUpdate());
            Assert.Equal(1, Requests("/mods/Module.dll"));
        }

        [Fact]
        public void HashMismatchIsRetriedThenTheModuleIsNotWritten()
        {
            // The served body never matches the published hash. Two fetches mean one attempt plus
            // one retry, after which nothing is reported and no file is written.
            Publish("Module.dll", Md5(Encoding.UTF8.GetBytes("expected")), "1.0", Encoding.UTF8.GetBytes("corrupted"));

            var updated = new List<string>();
            RunUpdate(updated);

            Assert.Equal(2, Requests("/mods/Module.dll"));
            Assert.Empty(updated);
            Assert.False(File.Exists(Path.Combine(_localDir, "Module.dll")));
        }

        [Fact]
        public void ModuleForALaterSoftwareVersionIsSkipped()
        {
            var content = Encoding.UTF8.GetBytes("module body");
            // A MinSoftwareVersion of 2.0 is above the manager's 1.5, so the module is never
            // fetched.
            Publish("Module.dll", Md5(content), "2.0", content);

            Assert.Equal("not required", RunUpdate());
            Assert.Equal(0, Requests("/mods/Module.dll"));
        }

        [Fact]
        public void RedirectIsFollowedCarryingItsCookie()
        {
            var content = Encoding.UTF8.GetBytes("module body");
            Publish("Module.dll", Md5(content), "1.0", null);
            // The route sets a cookie and redirects to the mirror. The request to the mirror must
            // carry "mirror=7", which shows the cookie from the redirect response is sent on.
            // Path=/ covers /mirror.
            _routes["/mods/Module.dll"] = c =>
            {
                c.Response.AddHeader("Set-Cookie", "mirror=7; Path=/");
                c.Response.Redirect(_root + "mirror/Module.dll");
            };
            _routes["/mirror/Module.dll"] = c => Send(c, content);

            var updated = new List<string>();
            RunUpdate(updated);

            Assert.Equal(new[] { "Module.dll" }, updated);
            lock (_requests)
                Assert.Contains("/mirror/Module.dll mirror=7", _requests);
        }

        [Fact]
        public void PeriodicModeUpdatesOnceTheIntervalHasPassed()
        {
            var content = Encoding.UTF8.GetBytes("module body");
            Publish("Module.dll", Md5(content), "1.0", content);

            var updated = new List<string>();
            Assert.Equal("success", RunUpdate(updated, m =>
            {
                // A zero interval makes the first periodic update due at once.
                m.PeriodicUpdateInterval = TimeSpan.Zero;
                m.SetPeriodicUpdate(true);
            }));
            Assert.Equal(new[] { "Module.dll" }, updated);
        }

        [Fact]
        public void UpdateCalledAgainWhileOneRunsLetsThatOneFinish()
        {
            var content = Encoding.UTF8.GetBytes("module body");
            Publish("Module.dll", Md5(content), "1.0", null);
            var requested = new ManualResetEvent(false);
            var release = new ManualResetEvent(false);
            // The route blocks until release is set, which keeps the first run mid-download while
            // Update is called again. The try around Send keeps a failed write from escaping the
            // serve loop.
            _routes["/mods/Module.dll"] = c =>
            {
                requested.Set();
                release.WaitOne(TimeSpan.FromSeconds(30));
                try { Send(c, content); } catch (Exception) { }
            };

            var updated = new List<string>();
            Assert.Equal("success", RunUpdate(updated, m =>
            {
                m.Update();
                Assert.True(requested.WaitOne(TimeSpan.FromSeconds(30)));
                // A second Update arrives while the first is blocked. The test expects the outcome
                // to be success with exactly one FileUpdated entry.
                m.Update();
                release.Set();
            }));
            Assert.Equal(new[] { "Module.dll" }, updated);
        }

        [Fact]
        public void ManagerLeavesTheTlsVersionToTheSystem()
        {
            new UpdatesManager();
            // SecurityProtocol is process-wide. Constructing a manager must leave it at
            // SystemDefault.
            Assert.Equal(SecurityProtocolType.SystemDefault, ServicePointManager.SecurityProtocol);
        }

        [Fact]
        public void PeriodicIntervalBelowThirtyMinutesIsIgnored()
        {
            var manager = new UpdatesManager();
            // The argument is in minutes. A value of 29 is rejected and the one-hour default
            // stays, while 30 is accepted as 30 minutes.
            manager.SetPeriodicInterval(29);
            Assert.Equal(TimeSpan.FromHours(1), manager.PeriodicUpdateInterval);
            manager.SetPeriodicInterval(30);
            Assert.Equal(TimeSpan.FromMinutes(30), manager.PeriodicUpdateInterval);
        }
    }
}
