using System.Diagnostics;
using System.Net;
using System.Net.Sockets;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Xunit;

namespace Daldevel.RemoteDesktopManager.Managers.Tests;

public class RunTests
{
    [Fact]
    public void BeforeConnectRunsTheEventThenWakesTheHostFindsItsPortAndKnocks()
    {
        string marker = Path.GetTempFileName();
        TcpListener service = Listen();
        TcpListener[] knocked = { Listen(), Listen() };
        using var wakeOnLan = new UdpClient(new IPEndPoint(IPAddress.Loopback, 9));
        wakeOnLan.Client.ReceiveTimeout = 5000;

        var entry = new Connection { Host = "127.0.0.1", HostPort = Port(service) };
        entry.Events.BeforeConnectionEvent = ConnectionEventType.CommandLine;
        entry.Events.BeforeConnectionEventInfo.CommandLine = $"echo started > {marker}";
        entry.Events.BeforeConnectionEventInfo.WaitForExit = true;
        entry.Events.BeforeConnectionPowerOnMode = BeforeConnectionPowerOnMode.Wol;
        entry.Events.BeforeConnectionWOLMacAddress = "00:11:22:AA:BB:CC";
        entry.Events.BeforeConnectionPortKnocks = knocked.Select(Port).ToArray();
        entry.Events.BeforeConnectionPortKnockInterval = 1;
        Sessions.Open(entry);

        Task<long>[] knocks = knocked.Select(listener => Stamp(listener.AcceptTcpClientAsync())).ToArray();
        Assert.True(EventManager.ExecuteOnBeforeConnect(entry, null));

        Assert.Equal("started\n", File.ReadAllText(marker));
        IPEndPoint sender = null;
        byte[] mac = { 0x00, 0x11, 0x22, 0xAA, 0xBB, 0xCC };
        Assert.Equal(Enumerable.Repeat((byte)0xFF, 6).Concat(Enumerable.Repeat(mac, 16).SelectMany(b => b)), wakeOnLan.Receive(ref sender));
        Assert.True(knocks.All(k => k.Wait(5000)) && knocks[0].Result < knocks[1].Result);

        // No port on the entry: the Telnet port, closed here, is scanned and found unreachable.
        entry.Events.BeforeConnectionPortKnocks = null;
        entry.Events.BeforeConnectionWOLRetryCount = 2;
        entry.HostPort = 0;
        entry.ConnectionType = ConnectionType.Telnet;
        Task<string> unreachable = Gui.Answer(ResponseType.Ok);
        Assert.False(EventManager.ExecuteOnBeforeConnect(entry, null));
        Assert.Equal(string.Format(MsgResources.TheHostIsUnreachableOnPortX, 23), unreachable.Result);

        foreach (string badMac in new[] { null, "00:11:22" })
        {
            entry.Events.BeforeConnectionWOLMacAddress = badMac;
            Task<string> failed = Gui.Answer(ResponseType.Ok);
            Assert.False(EventManager.ExecuteOnBeforeConnect(entry, null));
            Assert.Equal(MsgResources.WakeOnLANFailedPleaseVerifyYourSettings, failed.Result);
        }
    }

    [Fact]
    public void AfterConnectRunsTheEventThenTypesTheMacroIntoTheFocusedWindow()
    {
        string marker = Path.GetTempFileName();
        var entry = new Connection { Name = "Server", UserName = "admin", Password = "secret", AllowPasswordVariable = true };
        entry.Events.AfterConnectionEvent = ConnectionEventType.CommandLine;
        entry.Events.AfterConnectionEventInfo.CommandLine = $"echo connected > {marker}";
        entry.Events.AfterConnectionEventInfo.WaitForExit = true;
        entry.Events.AfterConnectionTypingMacroEnabled = true;
        entry.Events.AfterConnectionTypingMacro = "$USERNAME${TAB}$PASSWORD${ENTER}";
        var macro = new Connection { MacroScript = "operator{TAB}$PASSWORD$", Password = "other", AllowPasswordVariable = true };
        var empty = new Connection { Name = "Empty" };
        empty.Events.AfterConnectionTypingMacroEnabled = true;
        ConnectionEngine engine = Sessions.Open(entry, macro, empty);
        engine.Context.AllowSendKeyPassword = true;

        int submitted = 0;
        (Entry user, Entry password, Window form) = Gui.Run(() =>
        {
            var fields = (new Entry(), new Entry(), new Window("login"));
            fields.Item2.Activated += (s, e) => submitted++;
            var box = new VBox();
            box.PackStart(fields.Item1, false, false, 0);
            box.PackStart(fields.Item2, false, false, 0);
            fields.Item3.Add(box);
            fields.Item3.ShowAll();
            fields.Item3.Present();
            return fields;
        });

        Assert.True(EventManager.ExecuteOnAfterConnect(empty, engine));
        Assert.True(EventManager.ExecuteOnAfterConnect(entry, engine));
        Assert.Equal("connected\n", File.ReadAllText(marker));
        Assert.Equal(string.Format(MsgResources.ExecutingMacroForX, "Server"), Gui.Popup("Server").Result.Split('\n')[1]);
        Assert.True(SpinWait.SpinUntil(() => Gui.Run(() => submitted) == 1, 10000));
        Assert.Equal(("admin", "secret"), Gui.Run(() => (user.Text, password.Text)));
        Assert.DoesNotContain(Gui.Popups(), popup => popup.Contains("Empty"));

        // The Example mode types the macro entry; without the context's leave $PASSWORD$ stays as written.
        engine.Context.AllowSendKeyPassword = false;
        entry.Events.AfterConnectionMode = AfterConnectionMacroMode.Example;
        entry.Events.AfterConnectionTypingMacroID = macro.ID;
        Gui.Run(() =>
        {
            user.Text = password.Text = string.Empty;
            user.GrabFocus();
            return true;
        });
        Assert.True(EventManager.ExecuteOnAfterConnect(entry, engine));
        Assert.True(SpinWait.SpinUntil(() => Gui.Run(() => password.Text) == "$PASSWORD$", 10000));
        Assert.Equal("operator", Gui.Run(() => user.Text));
        Gui.Run(() =>
        {
            form.Destroy();
            return true;
        });
    }

    [Fact]
    public void MacroScriptEventBeforeDisconnectRunsTheMacroUnlessTheRoleMayNotExecuteIt()
    {
        string marker = Path.GetTempFileName();
        var macro = new Connection { Name = "Collect logs", MacroScript = $"echo $HOST$ > {marker}" };
        var entry = new Connection { Host = "127.0.0.1" };
        entry.Events.BeforeDisconnectionEvent = ConnectionEventType.ExecuteMacroScript;
        entry.Events.BeforeDisconnectionEventInfo.MacroScriptConnectionID = macro.ID;
        entry.Events.BeforeDisconnectionEventInfo.WaitForExit = true;
        ConnectionEngine engine = Sessions.Open(entry, macro);

        Assert.True(EventManager.ExecuteOnBeforeDisconnect(entry));
        Assert.Equal("127.0.0.1\n", File.ReadAllText(marker));

        engine.Role.Rights = Array.Empty<SecurityRoleRight>();
        Assert.False(EventManager.ExecuteOnBeforeDisconnect(entry));
        Assert.EndsWith(string.Format(MsgResources.UnableToExecuteMacroXYouDoNotHaveTheRequiredRights, "Collect logs"), Gui.Popup("Collect logs").Result);

        entry.Events.BeforeDisconnectionEventInfo.MacroScriptConnectionID = "missing";
        Assert.True(EventManager.ExecuteOnBeforeDisconnect(entry));
    }

    [Fact]
    public void AfterDisconnectChecksTheEntryInRunsTheEventAndKnocks()
    {
        string marker = Path.GetTempFileName();
        UdpClient[] knocked = { new(new IPEndPoint(IPAddress.Loopback, 0)), new(new IPEndPoint(IPAddress.Loopback, 0)) };
        var entry = new Connection { Host = "127.0.0.1", IsCheckedOut = true, AutomaticCheckIn = true };
        entry.Events.AfterDisconnectionEvent = ConnectionEventType.CommandLine;
        entry.Events.AfterDisconnectionEventInfo.CommandLine = $"echo closed > {marker}";
        entry.Events.AfterDisconnectionEventInfo.WaitForExit = true;
        entry.Events.AfterDisconnectionPortKnocks = knocked.Select(k => ((IPEndPoint)k.Client.LocalEndPoint).Port).ToArray();
        entry.Events.AfterDisconnectionPortKnockInterval = 1;
        entry.Events.AfterDisconnectionPortKnockProtocol = PortKnockProtocol.Udp;
        Sessions.Open(entry);

        Task<long>[] knocks = knocked.Select(k => Stamp(k.ReceiveAsync())).ToArray();
        Assert.True(EventManager.ExecuteOnAfterDisconnect(entry));

        Assert.False(entry.IsCheckedOut);
        Assert.Equal("closed\n", File.ReadAllText(marker));
        Assert.True(knocks.All(k => k.Wait(5000)) && knocks[0].Result < knocks[1].Result);
    }

    [Fact]
    public void CommandLinesRunInTheGivenFolderAndWaitNoLongerThanTheTimeout()
    {
        string folder = Directory.CreateTempSubdirectory().FullName;
        Environment.SetEnvironmentVariable("RUN_TESTS_NAME", "where");
        var watch = Stopwatch.StartNew();
        BusinessHelper.RunCommandLine("pwd > %RUN_TESTS_NAME%; sleep 5", false, folder, true, 1, false, true, false, 0);
        Assert.InRange(watch.ElapsedMilliseconds, 900, 4000);
        Assert.Equal(folder + "\n", File.ReadAllText(Path.Combine(folder, "where")));
    }

    private static TcpListener Listen()
    {
        var listener = new TcpListener(IPAddress.Loopback, 0);
        listener.Start();
        return listener;
    }

    private static int Port(TcpListener listener)
    {
        return ((IPEndPoint)listener.LocalEndpoint).Port;
    }

    private static async Task<long> Stamp<T>(Task<T> arrival)
    {
        await arrival;
        return Stopwatch.GetTimestamp();
    }
}
