using System;
using System.Diagnostics;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Collections.Concurrent;
using TALRORO.Common;
using TALRORO.Common.Util;
using Xunit;

namespace Tests
{
    /// <summary>
    /// Starts the cloud stand-in (stubs/CloudService) on a free local port, points the settings'
    /// UrlBase at it, and starts this process as the programs do.
    /// </summary>
    public class CloudFixture : IDisposable
    {
        public const string Admin = "admin@group.test";
        public const string AdminPassword = "GroupPass1";

        public static readonly string TestsDirectory = Path.GetDirectoryName(typeof(CloudFixture).Assembly.Location);
        public static readonly string RepositoryRoot = Path.GetFullPath(Path.Combine(TestsDirectory, "..", "..", "..", ".."));

        public readonly string Url;
        public readonly BlockingCollection<string> Output = new BlockingCollection<string>();
        private readonly Process process;

        public CloudFixture()
        {
            TcpListener listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Url = "http://127.0.0.1:" + ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();
            process = StartProgram(Path.Combine("stubs", "CloudService"), "CloudService.exe", Url + " " + Admin + " " + AdminPassword, Output);
            WaitFor("# listening", 30);
            ConfigHelper.Instance.SetValue(WellaNoSystem.UrlBaseKey, Url);
            WellaNoSystem.Instance.StartApp("", "www.wellano.example", "YOUR_APP_ID", "10", true, true);
        }

        /// <summary>
        /// Types a line on the stand-in's standard input.
        /// </summary>
        public void Send(string line)
        {
            process.StandardInput.WriteLine(line);
            process.StandardInput.Flush();
        }

        /// <summary>
        /// The next line of the stand-in's output that starts with the prefix, within the time.
        /// </summary>
        public string WaitFor(string prefix, int seconds = 60)
        {
            DateTime end = DateTime.Now.AddSeconds(seconds);
            string line;
            while (Output.TryTake(out line, Math.Max(0, (int)(end - DateTime.Now).TotalMilliseconds)))
            {
                if (line.StartsWith(prefix))
                {
                    return line;
                }
            }
            throw new TimeoutException("no line starting with " + prefix);
        }

        /// <summary>
        /// Runs a program of this repository under Mono, its output lines going to the collection.
        /// </summary>
        public static Process StartProgram(string folder, string exe, string arguments, BlockingCollection<string> output)
        {
            string configuration = CloudFixture.TestsDirectory.Contains("Release") ? "Release" : "Debug";
            ProcessStartInfo info = new ProcessStartInfo("mono", "--debug \"" + Path.Combine(RepositoryRoot, folder, "bin", configuration, "net48", exe) + "\" " + arguments)
            {
                UseShellExecute = false,
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = true,
            };
            Process started = Process.Start(info);
            started.OutputDataReceived += (sender, e) =>
            {
                if (e.Data != null)
                {
                    output.Add(e.Data);
                }
            };
            started.BeginOutputReadLine();
            return started;
        }

        public void Dispose()
        {
            process.Kill();
        }
    }

    [CollectionDefinition("Cloud")]
    public class CloudCollection : ICollectionFixture<CloudFixture>
    {
    }
}
