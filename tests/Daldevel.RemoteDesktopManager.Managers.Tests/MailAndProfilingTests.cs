using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Text.RegularExpressions;
using Core;
using Gtk;
using Xunit;

namespace Daldevel.RemoteDesktopManager.Managers.Tests;

public class MailAndProfilingTests
{
    [Fact]
    public void TwoFactorCodesAreMailedToTheGivenAddress()
    {
        // Port 0 lets the system pick a free port.
        var smtp = new TcpListener(IPAddress.Loopback, 0);
        smtp.Start();
        int port = ((IPEndPoint)smtp.LocalEndpoint).Port;

        // Receive starts first so the greeting and replies flow while the send call blocks.
        Task<string> html = Receive(smtp);
        Assert.True(RDMSManager.SendTwoFactorValidationCode("127.0.0.1", port, false, "jo", "pw", "123456", "user@corp.example", null, false));
        // (?s) lets .* cross lines; the pattern also fixes the order of the steps. A null sender
        // gives the default address.
        Assert.Matches(@"(?s)AUTH.*am8=.*MAIL FROM:<info@company\.example>.*RCPT TO:<user@corp\.example>.*Subject: Daldevel Password Server - Two-Factor validation code.*text/html.*123456", html.Result);

        Task<string> plain = Receive(smtp);
        // Null user and password send no AUTH; the given sender is used.
        Assert.True(RDMSManager.SendTwoFactorSmsCode("127.0.0.1", port, false, null, null, "654321", "user@corp.example", "rdm@corp.example"));
        Assert.Matches(@"(?s)MAIL FROM:<rdm@corp\.example>.*text/plain.*Your validation code is 654321", plain.Result);
        Assert.DoesNotContain("AUTH", plain.Result);

        // An empty recipient gives false.
        Assert.False(RDMSManager.SendTwoFactorValidationCode("127.0.0.1", port, false, null, null, "1", "", null, true));
    }

    [Fact]
    public void ProfilesStoreElapsedTimesAndLineRunsAddUp()
    {
        Sessions.Open();
        // Started before the Internal level, so it is never recorded.
        ProfileManager.StartProfile("unrecorded");

        OptionManager.Options.DebugLevel = DebugLevel.Internal;
        ProfileManager.StartProfile("whole");
        // 60 ms sleeps against a 50 ms floor leave room for timer slack.
        Thread.Sleep(60);
        ProfileManager.StopProfile("whole", false);
        // Line runs add up: two runs of at least 50 ms give 100 ms or more.
        for (int run = 0; run < 2; run++)
        {
            ProfileManager.StartProfileLine("line");
            Thread.Sleep(60);
            ProfileManager.StopProfileLine("line");
        }

        Task<string> shown = Gui.Answer(ResponseType.Ok);
        ProfileManager.ShowProfiles();
        string profiles = shown.Result;
        Assert.InRange(int.Parse(Regex.Match(profiles, @"whole: (\d+) ms").Groups[1].Value), 50, 5000);
        Assert.InRange(int.Parse(Regex.Match(profiles, @"line: (\d+) ms").Groups[1].Value), 100, 5000);
        Assert.DoesNotContain("unrecorded", profiles);
    }

    [Fact]
    public void ProfilingLogReachesTheVisibleViewerUnderItsLevels()
    {
        Sessions.Open();
        var viewer = new Viewer();
        ProfileManager.Viewer = viewer;
        OptionManager.Options.ProfilerLevel = ProfilerLevel.Debug;
        // The viewer is not visible, so nothing is logged and both flags stay false.
        ProfileManager.LogDebug("hidden");
        Assert.False(ProfileManager.IsEnabled || ProfileManager.IsRemoteEnabled);

        viewer.Visible = true;
        // Indentation prefixes four spaces.
        ProfileManager.LogDebug("step", ProfilerLevel.Debug, true);
        // Remote is above the Debug setting and is dropped.
        ProfileManager.LogDebug("remote", ProfilerLevel.Remote);
        DebugStopwatchManager.IsDisabled = true;
        // With the stopwatch disabled only a forced message gets through.
        ProfileManager.LogDebug("stopped");
        ProfileManager.LogDebug("forced", force: true);
        DebugStopwatchManager.IsDisabled = false;
        Assert.Equal(new[] { "    step", "forced" }, viewer.Profiler);
        // Under the default debug level nothing reaches the debug list.
        Assert.Empty(viewer.Debug);
        Assert.True(ProfileManager.IsEnabled);

        OptionManager.Options.ProfilerLevel = ProfilerLevel.Remote;
        OptionManager.Options.DebugLevel = DebugLevel.Internal;
        ProfileManager.LogDebug("internal", DebugLevel.Internal);
        ProfileManager.LogDebug("indented", ProfilerLevel.Debug, true);
        // With these levels, messages go to the debug list, indented ones included.
        Assert.Equal(new[] { "internal", "    indented" }, viewer.Debug);
        Assert.True(ProfileManager.IsRemoteEnabled);

        // Without a viewer IsEnabled stays true but IsRemoteEnabled turns false.
        ProfileManager.Viewer = null;
        Assert.True(ProfileManager.IsEnabled);
        Assert.False(ProfileManager.IsRemoteEnabled);
    }

    /// <summary>
    /// Takes one message by SMTP, with AUTH LOGIN, and gives what the client sent.
    /// </summary>
    private static async Task<string> Receive(TcpListener smtp)
    {
        using TcpClient client = await smtp.AcceptTcpClientAsync();
        var reader = new StreamReader(client.GetStream());
        var writer = new StreamWriter(client.GetStream()) { AutoFlush = true, NewLine = "\r\n" };
        var transcript = new StringBuilder();
        // The client waits for the 220 greeting before its first command.
        await writer.WriteLineAsync("220 localhost");

        bool inData = false;
        int authLinesLeft = 0;
        for (string line; (line = await reader.ReadLineAsync()) != null;)
        {
            transcript.AppendLine(line);
            string[] words = line.Split(' ');
            string reply;

            if (inData)
            {
                // Message lines are only recorded until the lone dot that ends DATA.
                if (line != ".")
                {
                    continue;
                }

                // One message a session: the client keeps the connection open after it.
                await writer.WriteLineAsync("250 queued");
                return transcript.ToString();
            }
            else if (authLinesLeft > 0)
            {
                // Each credential line counts down; after the last one authentication succeeds
                // with 235.
                reply = --authLinesLeft > 0 ? "334 UGFzc3dvcmQ6" : "235 ok";
            }
            else
            {
                switch (words[0].ToUpperInvariant())
                {
                    case "EHLO":
                        // A two-line reply: "250-" continues and the last line advertises AUTH
                        // LOGIN.
                        reply = "250-localhost\r\n250 AUTH LOGIN";
                        break;
                    case "AUTH":
                        // AUTH with an initial response on its line needs one more credential
                        // line; without it, two.
                        authLinesLeft = words.Length > 2 ? 1 : 2;
                        reply = words.Length > 2 ? "334 UGFzc3dvcmQ6" : "334 VXNlcm5hbWU6";
                        break;
                    case "DATA":
                        inData = true;
                        reply = "354 go on";
                        break;
                    default:
                        reply = "250 ok";
                        break;
                }
            }

            await writer.WriteLineAsync(reply);
        }

        // A client that closes before the message ends gives what it sent so far.
        return transcript.ToString();
    }

    /// <summary>
    /// Records what the manager logs so the test can compare it.
    /// </summary>
    private class Viewer : IProfilingViewer
    {
        public bool Visible { get; set; }

        public List<string> Profiler { get; } = new();

        public List<string> Debug { get; } = new();

        public void LogProfiler(string text) => Profiler.Add(text);

        public void LogDebug(string text) => Debug.Add(text);
    }
}
