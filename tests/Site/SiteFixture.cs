/*
 * Starts the site once for the tests in the "Site" xunit collection and shares its BaseUrl and
 * RootDir with them. The constructor finds run.sh, picks a loopback port, launches the script
 * under setsid and collects its stdout and stderr into one buffer. It then blocks until the site
 * answers; if that wait fails, it stops the process group and rethrows. Stop sends TERM to the
 * whole group and escalates to KILL; Dispose calls it, and so does process exit.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text;
using System.Threading;
using Xunit;

namespace Welririx.Billing.Tests
{
    [CollectionDefinition("Site")]
    public class SiteCollection : ICollectionFixture<SiteFixture> { }

    /// <summary>Starts the site with run.sh on a free loopback port; stops it (whole process group) on Dispose.</summary>
    public class SiteFixture : IDisposable
    {
        const int StartSeconds = 120;
        readonly Process process;
        readonly StringBuilder output = new StringBuilder();

        public string BaseUrl { get; private set; }
        public string RootDir { get; private set; }

        public SiteFixture()
        {
            RootDir = FindRoot();
            int port = FreePort();
            BaseUrl = "http://127.0.0.1:" + port + "/";
            // setsid makes run.sh lead its own process group, so the group can be stopped as a whole.
            var info = new ProcessStartInfo("setsid", "bash run.sh " + port)
            {
                WorkingDirectory = RootDir,
                UseShellExecute = false,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            process = Process.Start(info);
            // The output handlers run on other threads, so appends and the Output getter lock the
            // same builder.
            process.OutputDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.ErrorDataReceived += (s, e) => { lock (output) output.AppendLine(e.Data); };
            process.BeginOutputReadLine();
            process.BeginErrorReadLine();
            // Stops the group even when the fixture is never disposed. Stop returns early once the
            // process has exited.
            AppDomain.CurrentDomain.ProcessExit += (s, e) => Stop();
            try { WaitUntilAnswering(); }
            catch { Stop(); throw; }
        }

        void WaitUntilAnswering()
        {
            var deadline = DateTime.UtcNow.AddSeconds(StartSeconds);
            using (var http = new HttpClient { Timeout = TimeSpan.FromSeconds(60) })
            {
                while (DateTime.UtcNow < deadline)
                {
                    if (process.HasExited)
                        throw new InvalidOperationException("run.sh exited (" + process.ExitCode + "):\n" + Output);
                    try
                    {
                        var status = (int)http.GetAsync(BaseUrl).Result.StatusCode;
                        // Any status other than 502, 503 or 504 counts as answering, including 404
                        // or 500. Connection failures arrive as AggregateException from Result and
                        // are retried every 500 ms.
                        if (status != 502 && status != 503 && status != 504) return;
                    }
                    catch (AggregateException) { }
                    Thread.Sleep(500);
                }
            }
            throw new TimeoutException("site did not answer at " + BaseUrl + " within " + StartSeconds + " s:\n" + Output);
        }

        public string Output { get { lock (output) return output.ToString(); } }

        void Stop()
        {
            if (process == null || process.HasExited) return;
            Signal("TERM");
            // Allows 20 s after TERM, then sends KILL and waits 5 s more. The last KILL reaches
            // group members still running after the leader has gone.
            if (!process.WaitForExit(20000)) { Signal("KILL"); process.WaitForExit(5000); }
            Signal("KILL"); // anything left in the group
        }

        void Signal(string name)
        {
            // The negative id after "--" addresses the process group whose id matches the started
            // process.
            using (var kill = Process.Start(new ProcessStartInfo("kill", "-" + name + " -- -" + process.Id)
            { UseShellExecute = false, RedirectStandardError = true }))
            {
                kill.WaitForExit();
            }
        }

        public void Dispose() { Stop(); }

        static string FindRoot()
        {
            // CodeBase, not Location: xunit may run a shadow copy of the assembly from elsewhere.
            var dir = Path.GetDirectoryName(new Uri(typeof(SiteFixture).Assembly.CodeBase).LocalPath);
            while (dir != null && !File.Exists(Path.Combine(dir, "run.sh"))) dir = Path.GetDirectoryName(dir);
            if (dir == null) throw new InvalidOperationException("run.sh not found above the test assembly");
            return dir;
        }

        static int FreePort()
        {
            // Port 0 lets the system pick a free port, which is released again before run.sh binds
            // it.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            int port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            return port;
        }
    }
}
