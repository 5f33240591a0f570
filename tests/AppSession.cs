/*
 * Starts a DeckServer and an AndroidHost as child dotnet processes and drives the host by writing
 * commands to its standard input. The two processes share one free loopback port, one app-data
 * folder and one offline flag, passed as environment variables. A background thread splits the
 * host's standard output into screens, the text between the screen markers, and keeps every other
 * line, together with standard error, as plain output; one lock on lines guards all of this state.
 * Send records how many screens exist, and WaitFor then searches only the screens from that mark
 * on. Tap, Number and AnswerButton read element numbers and dialog buttons from the latest screen.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Net;
using System.Net.Http;
using System.Net.Sockets;
using System.Text.RegularExpressions;
using System.Threading;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace DeckSuggester.Tests
{
    /// <summary>
    /// Runs the app as a user does: AndroidHost in its own process with its own app-data folder,
    /// against its own DeckServer on 127.0.0.1, driven through standard input.
    /// </summary>
    public sealed class AppSession : IDisposable
    {
        static readonly string Root = FindRoot();
        /// <summary>
        /// Takes the folder two levels above the test's base directory, for example
        /// .../bin/Debug/net10.0/ trims to .../bin/Debug/net10.0, whose parent gives Debug; Start
        /// uses it to find the builds of the other programs in the same configuration.
        /// </summary>
        static readonly string Configuration = Path.GetFileName(Path.GetDirectoryName(AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar)));

        readonly bool offline;
        readonly Process server;
        readonly Process host;
        readonly List<string> screens = new List<string>();
        readonly List<string> lines = new List<string>();
        /// <summary>
        /// Index into screens from which WaitFor searches. Send sets it to the screen count, while
        /// WaitFor sets it to the matched screen, not past it, so a second wait without a Send can
        /// match that same screen again.
        /// </summary>
        int seen;

        public AppSession(string share = null, bool offline = false, string appData = null, Action<string> prepare = null, bool withServer = true)
        {
            this.offline = offline;
            // A fresh temporary folder is made unless appData is given, such as a folder kept from
            // an earlier session after Quit; prepare runs before either process starts, so it can
            // seed files there.
            AppData = appData ?? Directory.CreateTempSubdirectory("decks-").FullName;
            prepare?.Invoke(AppData);
            // Port 0 lets the system choose a free port, which is read and released so DeckServer
            // can bind it; the host then reaches that server through http_proxy.
            var listener = new TcpListener(IPAddress.Loopback, 0);
            listener.Start();
            Port = ((IPEndPoint)listener.LocalEndpoint).Port;
            listener.Stop();

            if (withServer)
            {
                server = Start("DeckServer", Port.ToString());
                // Blocks until DeckServer prints its listening line, so the host never starts
                // before the server accepts connections.
                server.StandardOutput.ReadLine();
            }

            var arguments = share == null ? string.Empty : $"--share \"{share}\"";
            host = Start("AndroidHost", arguments);
            // Without AutoFlush a command could sit in the writer's buffer and never reach the
            // host.
            host.StandardInput.AutoFlush = true;
            new Thread(Read) { IsBackground = true }.Start();
            new Thread(() => { string error; while ((error = host.StandardError.ReadLine()) != null) lock (lines) lines.Add(error); }) { IsBackground = true }.Start();
        }

        public string AppData { get; }

        public int Port { get; }

        /// <summary>Everything the device showed so far.</summary>
        public string Output
        {
            get { lock (lines) return string.Join("\n", lines); }
        }

        /// <summary>Sends a command; later waits look only at screens printed after it.</summary>
        public void Send(string command)
        {
            // The mark is taken before the command is written, so a screen the host prints in
            // answer can't fall before it.
            lock (lines) seen = screens.Count;
            host.StandardInput.WriteLine(command);
        }

        /// <summary>Taps the element that the last screen shows and waits for a screen with the text.</summary>
        public string Tap(string element, string waitFor)
        {
            Send($"tap {Number(element)}");
            return WaitFor(waitFor);
        }

        /// <summary>Waits for a screen that shows the text, asking for the screen again each second.</summary>
        public string WaitFor(string text, int seconds = 30)
        {
            var deadline = DateTime.Now.AddSeconds(seconds);
            while (DateTime.Now < deadline)
            {
                lock (lines)
                {
                    // LastOrDefault takes the newest matching screen after the mark, skipping
                    // older screens with the same text.
                    var screen = screens.Skip(seen).LastOrDefault(s => s.Contains(text));
                    if (screen != null)
                    {
                        seen = screens.IndexOf(screen);
                        return screen;
                    }
                }

                Thread.Sleep(1000);
                // A host that has ended can print nothing more, so the loop stops and the wait
                // ends in the TimeoutException below.
                if (host.HasExited)
                    break;
                // An empty command makes the host print its screen again, so a change that printed
                // no screen of its own is still caught.
                host.StandardInput.WriteLine();
            }

            throw new TimeoutException($"No screen showed {text}:\n{Output}\nLast of {screens.Count} screens:\n{Screen}");
        }

        public string Screen
        {
            get { lock (lines) return screens.LastOrDefault() ?? string.Empty; }
        }

        /// <summary>The number of the element on the last screen whose line holds the text.</summary>
        public int Number(string element)
        {
            var line = Screen.Split('\n').FirstOrDefault(l => l.Contains(element))
                ?? throw new InvalidOperationException($"{element} is not on the screen:\n{Screen}");
            // Element lines start with their number in brackets, as in [3] Save; a matching line
            // without one yields an empty group and int.Parse throws FormatException.
            return int.Parse(Regex.Match(line, @"^\[(\d+)\]").Groups[1].Value);
        }

        /// <summary>Answers the shown dialog with its button at the index.</summary>
        public void AnswerButton(int index)
        {
            var dialog = Screen.Split('\n').First(l => l.StartsWith("dialog:"));
            // The dialog line holds its buttons in brackets, for example dialog: Delete? [Yes]
            // [No], where index 1 sends answer No; an index past the buttons throws
            // ArgumentOutOfRangeException, and a screen with no dialog line makes First throw.
            Send("answer " + Regex.Matches(dialog, @"\[([^\]]*)\]")[index].Groups[1].Value);
        }

        /// <summary>The card ids that a part of the screen shows, in order.</summary>
        public static List<int> Cards(string screenPart) =>
            Regex.Matches(screenPart, @"cards/(\d+)\.png").Select(m => int.Parse(m.Groups[1].Value)).ToList();

        public static string Between(string screen, string from, string to)
        {
            var start = screen.IndexOf(from, StringComparison.Ordinal);
            // The search for to starts after from's position, and a null to runs to the end:
            // Between("a X b Y", "X", "Y") gives "X b ". An absent from or to makes Substring
            // throw.
            var end = to == null ? screen.Length : screen.IndexOf(to, start + 1, StringComparison.Ordinal);
            return screen.Substring(start, end - start);
        }

        public string Get(string url)
        {
            // The request goes through DeckServer as a proxy, as the host's requests do, so
            // DeckServer answers a full URL of the app's servers by its path.
            using (var client = new HttpClient(new HttpClientHandler { Proxy = new WebProxy($"http://127.0.0.1:{Port}") }))
                return client.GetStringAsync(url).Result;
        }

        public string ReadFile(string name) => File.ReadAllText(Path.Combine(AppData, name));

        /// <summary>Quits the app, waiting for it to end, and keeps the app-data folder.</summary>
        public void Quit()
        {
            if (host.HasExited) return;
            host.StandardInput.WriteLine("quit");
            // Kill(true) also ends any processes the host started.
            if (!host.WaitForExit(20000)) host.Kill(true);
        }

        public void Dispose()
        {
            Quit();
            // The app-data folder is left in place.
            server?.Kill(true);
        }

        void Read()
        {
            string line;
            List<string> screen = null;
            while ((line = host.StandardOutput.ReadLine()) != null)
            {
                lock (lines)
                {
                    // Screen lines gather in a separate list and join screens only when the end
                    // marker arrives, so WaitFor never sees a half-printed screen.
                    if (line == "--- screen ---")
                        screen = new List<string>();
                    else if (line == "--- end ---" && screen != null)
                    {
                        screens.Add(string.Join("\n", screen));
                        screen = null;
                    }
                    else if (screen != null)
                        screen.Add(line);
                    else
                        lines.Add(line);
                }
            }
        }

        Process Start(string program, string arguments)
        {
            // Runs stubs/<program>/bin/<configuration>/net10.0/<program>.dll; standard error is
            // redirected only for AndroidHost, the only process with a thread reading it.
            var info = new ProcessStartInfo("dotnet", $"\"{Path.Combine(Root, "stubs", program, "bin", Configuration, "net10.0", program + ".dll")}\" {arguments}")
            {
                RedirectStandardInput = true,
                RedirectStandardOutput = true,
                RedirectStandardError = program == "AndroidHost",
                UseShellExecute = false
            };
            // DeviceSettings in the host reads these variables. DEVICE_OFFLINE is always set, to 0
            // when online, so a value inherited from the test runner's environment can't change
            // it; http_proxy sends the host's requests to this session's DeckServer.
            info.Environment["DEVICE_APP_DATA"] = AppData;
            info.Environment["DEVICE_OFFLINE"] = offline ? "1" : "0";
            info.Environment["http_proxy"] = $"http://127.0.0.1:{Port}";
            return Process.Start(info);
        }

        static string FindRoot()
        {
            var dir = new DirectoryInfo(AppContext.BaseDirectory);
            // Walks up from the test's base directory to the folder holding DeckSuggester.sln;
            // with no such folder, dir becomes null past the file-system root and the loop throws
            // NullReferenceException.
            while (!File.Exists(Path.Combine(dir.FullName, "DeckSuggester.sln")))
                dir = dir.Parent;
            return dir.FullName;
        }
    }
}
