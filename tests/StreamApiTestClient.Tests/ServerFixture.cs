/*
 * Ensures a server listens at the configured base URI before the "server" collection runs. If a
 * TCP probe fails, the fixture finds the solution folder above the test binaries, starts the first
 * StreamApiServer.dll under its bin tree with dotnet, and polls until it accepts connections.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net.Sockets;
using System.Threading;
using Xunit;

namespace StreamApiTestClient.Tests
{
    /// <summary>
    /// Starts the stand-in server (stubs/StreamApiServer, built with the solution) at the settings' base URI,
    /// unless one already answers there, and stops it after the tests.
    /// </summary>
    public class ServerFixture : IDisposable
    {
        /// <summary>
        /// Stays null when an already running server was reused, so Dispose leaves that server
        /// alone.
        /// </summary>
        private readonly Process server;

        public ServerFixture()
        {
            var baseUri = new Uri(Properties.Settings.Default.BaseUri);
            if (Answers(baseUri)) return;

            var root = new DirectoryInfo(AppDomain.CurrentDomain.BaseDirectory);
            while (!File.Exists(Path.Combine(root.FullName, "StreamApiTestClient.slnx"))) root = root.Parent;
            var dll = Directory.GetFiles(Path.Combine(root.FullName, "stubs", "StreamApiServer", "bin"), "StreamApiServer.dll", SearchOption.AllDirectories).First();
            server = Process.Start(new ProcessStartInfo("dotnet", "\"" + dll + "\" --urls " + baseUri.GetLeftPart(UriPartial.Authority)) { UseShellExecute = false });
            // Polls up to 300 times at 100 ms, about 30 seconds, then returns whether or not
            // anything answers.
            for (var i = 0; i < 300 && !Answers(baseUri); i++) Thread.Sleep(100);
        }

        private static bool Answers(Uri baseUri)
        {
            try
            {
                // Only a TCP connect is checked, not an HTTP response.
                using (new TcpClient(baseUri.Host, baseUri.Port)) return true;
            }
            catch (SocketException)
            {
                return false;
            }
        }

        public void Dispose()
        {
            if (server != null && !server.HasExited) server.Kill();
        }
    }

    [CollectionDefinition("server")]
    public class ServerCollection : ICollectionFixture<ServerFixture>
    {
    }
}
