using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Xunit;

namespace PELREREN.Lync.Tests
{
    /// <summary>
    /// Starts the portal stand-in on this machine and points this process's web calls at it, as
    /// http_proxy does for the programs.
    /// </summary>
    public sealed class PortalFixture : IDisposable
    {
        public const string Api = "http://portal.example/lyncaddin/Api/";
        public string Root { get; }
        public string Config { get; }
        public string UpdateFolder { get; } = Directory.CreateTempSubdirectory("update").FullName;
        public string Proxy { get; }
        readonly Process server;
        readonly List<string> output = new List<string>();

        public PortalFixture()
        {
            // Config is the build configuration: for a base folder such as tests/bin/Debug/net10.0
            // the parent's name is Debug. The loop then climbs until it finds the solution file.
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            Config = dir.Parent.Name;
            while (!File.Exists(Path.Combine(dir.FullName, "PELREREN.Lync.sln"))) dir = dir.Parent;
            Root = dir.FullName;

            // Port 0 lets the system pick a free loopback port. The listener is stopped so the
            // server can bind that port, and the same address then serves as the proxy.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            Proxy = "http://127.0.0.1:" + port;

            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, UseShellExecute = false };
            foreach (var arg in new[] { Path.Combine(Root, "stubs/PortalServer/bin", Config, "net10.0/PortalServer.dll"), "--urls", Proxy, "--update", UpdateFolder })
                start.ArgumentList.Add(arg);
            server = Process.Start(start);
            // Output lines arrive on another thread, so both this handler and Output lock the
            // list.
            server.OutputDataReceived += (s, e) => { if (e.Data != null) lock (output) output.Add(e.Data); };
            server.BeginOutputReadLine();
            WebRequest.DefaultWebProxy = new WebProxy(Proxy);

            // Polls up to 100 times, 100 ms apart, so tests start only once the server accepts
            // connections. About ten seconds with no connection ends in an exception.
            for (int i = 0; i < 100; i++)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) { Thread.Sleep(100); }
            }
            throw new InvalidOperationException("the portal stand-in did not start");
        }

        /// <summary>What the stand-in has printed so far.</summary>
        public string Output
        {
            get { lock (output) return string.Join("\n", output); }
        }

        /// <summary>Waits a few seconds for the stand-in to print the text.</summary>
        public bool Printed(string text)
        {
            // Polls up to 50 times at 100 ms, about five seconds. The final check gives the answer
            // even when the loop ran out.
            for (int i = 0; i < 50 && !Output.Contains(text); i++) Thread.Sleep(100);
            return Output.Contains(text);
        }

        public void Dispose()
        {
            server.Kill();
            server.WaitForExit();
        }
    }

    /// <summary>
    /// Test classes marked [Collection("portal")] share this one fixture and its single server, and
    /// xUnit does not run their tests in parallel with each other.
    /// </summary>
    [CollectionDefinition("portal")]
    public class PortalCollection : ICollectionFixture<PortalFixture>
    {
    }
}
