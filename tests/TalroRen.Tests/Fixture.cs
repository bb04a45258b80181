using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Android.StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TalroRen.Tests
{
    /// <summary>
    /// The company server stand-in and an FTP server (pyftpdlib), each on a free loopback port, for
    /// the whole run. The app reaches them through TALROREN_API_URL and TALROREN_STORE_URL.
    /// </summary>
    public sealed class Servers : IDisposable
    {
        /// <summary>
        /// Credentials handed to pyftpdlib with -u and -P; -w gives that user write access under
        /// FtpDir.
        /// </summary>
        public const string FtpUser = "talroren", FtpPassword = "consegne2025";

        /// <summary>
        /// Every process started, so Dispose can kill them all.
        /// </summary>
        readonly List<Process> processes = new List<Process>();
        /// <summary>
        /// Standard output lines of every started process, filled from output callbacks on other
        /// threads, so each read and write locks it.
        /// </summary>
        readonly List<string> serverOutput = new List<string>();

        /// <summary>
        /// A new temporary directory each run, served as the FTP root.
        /// </summary>
        public string FtpDir { get; } = Directory.CreateTempSubdirectory("talroren-ftp").FullName;
        public int ApiPort { get; private set; }
        public int FtpPort { get; private set; }

        public Servers()
        {
            // The FTP port is chosen and its server started first because the company server is
            // launched with --ftp-port pointing at it.
            FtpPort = FreePort();
            Start("/usr/bin/python3", $"-m pyftpdlib -i 127.0.0.1 -p {FtpPort} -w -d {FtpDir} -u {FtpUser} -P {FtpPassword}", FtpPort);
            ApiPort = FreePort();
            // Five levels up from the output directory, so tests/TalroRen.Tests/bin/Debug/net10.0/
            // gives the repository root; configuration is the name of the output directory's
            // parent, Debug there, so the server built in the same configuration is run.
            var root = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../.."));
            var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
            var server = Path.Combine(root, "stubs/Server/bin", configuration, "net10.0/Server.dll");
            Start("dotnet", $"{server} {ApiPort} --ftp-port {FtpPort}", ApiPort);
            // Set on this process, where the app runs, so the app reaches this server; the store
            // address is a page served by the same server.
            Environment.SetEnvironmentVariable("TALROREN_API_URL", $"http://127.0.0.1:{ApiPort}/");
            Environment.SetEnvironmentVariable("TALROREN_STORE_URL", $"http://127.0.0.1:{ApiPort}/store/apps/details?id=");
        }

        /// <summary>The result lines the company server printed so far.</summary>
        public string[] Results()
        {
            // Returns a copy of the matching lines, taken under the lock so later output cannot
            // change it.
            lock (serverOutput) return serverOutput.Where(l => l.StartsWith("result:")).ToArray();
        }

        void Start(string file, string arguments, int port)
        {
            // Standard error is redirected too and drained by an empty handler, so its output is
            // discarded rather than left in the pipe.
            var process = new Process { StartInfo = new ProcessStartInfo(file, arguments) { RedirectStandardOutput = true, RedirectStandardError = true } };
            process.OutputDataReceived += (s, e) => { if (e.Data != null) lock (serverOutput) serverOutput.Add(e.Data); };
            process.ErrorDataReceived += (s, e) => { };
            process.Start();
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            processes.Add(process);
            // Polls a TCP connection every 100 ms; the exception filter lets the SocketException
            // escape once 30 seconds pass or the process has exited, so a server that does not
            // come up fails the fixture rather than hanging it.
            var deadline = DateTime.UtcNow.AddSeconds(30);
            while (true)
            {
                try { using (new TcpClient("127.0.0.1", port)) return; }
                catch (SocketException) when (DateTime.UtcNow < deadline && !process.HasExited) { Thread.Sleep(100); }
            }
        }

        static int FreePort()
        {
            // Binding port 0 lets the system pick a free port; the listener is stopped so the
            // child process can bind that port.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }

        public void Dispose()
        {
            // The app is ended before its servers are killed.
            Phone.End();
            foreach (var process in processes)
            {
                // Kill(true) also stops child processes; an InvalidOperationException is ignored
                // so the remaining processes are still stopped.
                try { process.Kill(true); process.WaitForExit(); } catch (InvalidOperationException) { }
            }
        }
    }

    /// <summary>
    /// The name ties this definition to AppTest's Collection attribute.
    /// </summary>
    [CollectionDefinition("app")]
    public class AppCollection : ICollectionFixture<Servers> { }

    /// <summary>
    /// Each test starts the app from MainActivity on the stand-in device with a fresh DEVICE_DIR,
    /// as the start command does, and drives it as a user would.
    /// </summary>
    [Collection("app")]
    public abstract class AppTest : IDisposable
    {
        protected static readonly TimeSpan Timeout = TimeSpan.FromSeconds(20);
        protected readonly Servers Servers;

        protected AppTest(Servers servers)
        {
            Servers = servers;
            // Clears the device settings a test may set, so each test starts with no location
            // given, no permission refused and the default camera; these are process-wide, so
            // otherwise one test's settings would carry into the next.
            foreach (var name in new[] { "DEVICE_LOCATION", "DEVICE_DENY", "DEVICE_CAMERA" })
                Environment.SetEnvironmentVariable(name, null);
            // A new empty device directory per test; a relaunch within one test keeps the same
            // one.
            Environment.SetEnvironmentVariable("DEVICE_DIR", Directory.CreateTempSubdirectory("talroren-device").FullName);
        }

        protected static void Launch()
        {
            Phone.Launch(typeof(TalroRen.Droid.MainActivity));
        }

        protected static void See(string text)
        {
            // On failure the message shows the screen as it then is, or notes that the app ended.
            Assert.True(Phone.WaitFor(text, Timeout), $"\"{text}\" not on screen:\n{(Phone.IsRunning ? Phone.Screen() : "(app ended)")}");
        }

        /// <summary>Logs in from Loginpage and waits for Homepage.</summary>
        protected static void Login(string card = "1001", string list = "B100")
        {
            // Returns only once Homepage's "Da consegnare" total appears, so callers can read
            // Home's lines right after.
            Phone.Type("Codice tessera", card);
            Phone.Type("Codice borderaux", list);
            Phone.Tap("Login");
            See("Da consegnare");
        }

        public virtual void Dispose()
        {
            // Errors are copied before the app is ended, and the app is ended before asserting, so
            // a failing assertion still leaves no app running for the next test.
            var errors = Phone.Errors.ToList();
            Phone.End();
            Assert.Empty(errors);
        }

        /// <summary>
        /// A company server of the test's own, with a fresh store of results (and the given
        /// options), which the app reaches in place of the shared one until it is disposed.
        /// </summary>
        protected sealed class OwnServer : IDisposable
        {
            readonly Process process;
            /// <summary>
            /// Read at construction, before the constructor overwrites them, so Dispose restores
            /// whichever server was in force, the shared one or an enclosing OwnServer.
            /// </summary>
            readonly string api = Environment.GetEnvironmentVariable("TALROREN_API_URL");
            readonly string store = Environment.GetEnvironmentVariable("TALROREN_STORE_URL");
            readonly string url;

            public OwnServer(Servers servers, string options = "")
            {
                // A free port chosen the same way as FreePort.
                var listener = new TcpListener(IPAddress.Loopback, 0);
                listener.Start();
                int port = ((IPEndPoint)listener.LocalEndpoint).Port;
                listener.Stop();
                var configuration = new DirectoryInfo(AppContext.BaseDirectory).Parent.Name;
                var dll = Path.GetFullPath(Path.Combine(AppContext.BaseDirectory, "../../../../../stubs/Server/bin", configuration, "net10.0/Server.dll"));
                // Readiness is the "Now listening on" line the server prints on standard output;
                // the test fails if it does not appear within 30 seconds.
                using var listening = new ManualResetEventSlim();
                // The options go onto the command line as given, e.g. "--store-version 9.9.9".
                process = new Process { StartInfo = new ProcessStartInfo("dotnet", $"{dll} {port} --ftp-port {servers.FtpPort} {options}") { RedirectStandardOutput = true } };
                process.OutputDataReceived += (s, e) => { if (e.Data?.Contains("Now listening on") == true) listening.Set(); };
                process.Start();
                process.BeginOutputReadLine();
                Assert.True(listening.Wait(TimeSpan.FromSeconds(30)), "the server did not start");
                url = $"http://127.0.0.1:{port}/";
                Environment.SetEnvironmentVariable("TALROREN_API_URL", url);
                Environment.SetEnvironmentVariable("TALROREN_STORE_URL", url + "store/apps/details?id=");
            }

            /// <summary>Sends the server outcome 1/11 for these documents of a B100 client, as the app does.</summary>
            public void Post(string client, params string[] documents)
            {
                // One result record per document, with the client as deliveryid and outcome ids 1
                // and 11; doubled braces give literal braces, so Post("C101", "D10101") yields one
                // record for C101 and D10101.
                var results = documents.Select(d => $"{{\"deliveryid\":\"{client}\",\"documentid\":\"{d}\",\"date\":\"20250310\",\"time\":\"120000\",\"resultsDefid\":\"1\",\"resultsDef2id\":\"11\"}}");
                // Wrapped as a sendResults package for user 1001 and list B100, with an empty
                // token.
                var package = $"{{\"token\":\"\",\"idUser\":1001,\"action\":\"sendResults\",\"idDeliveries\":\"B100\",\"results\":[{string.Join(",", results)}]}}";
                using var http = new HttpClient();
                // The package goes as the form field fromDevice; the call blocks, and the reply
                // must contain the quoted OK.
                var reply = http.PostAsync(url + "api/talroren/api.php", new FormUrlEncodedContent(new Dictionary<string, string> { ["fromDevice"] = package })).Result;
                Assert.Contains("\"OK\"", reply.Content.ReadAsStringAsync().Result);
            }

            public void Dispose()
            {
                // The addresses are restored before the process is killed, so the app turns back
                // to the previous server.
                Environment.SetEnvironmentVariable("TALROREN_API_URL", api);
                Environment.SetEnvironmentVariable("TALROREN_STORE_URL", store);
                try { process.Kill(true); process.WaitForExit(); } catch (InvalidOperationException) { }
            }
        }
    }
}
