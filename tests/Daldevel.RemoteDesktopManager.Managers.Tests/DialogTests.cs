using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.DataSources;
using Daldevel.RemoteDesktopManager.Properties;
using Gtk;
using Xunit;

namespace Daldevel.RemoteDesktopManager.Managers.Tests;

public class DialogTests
{
    [Fact]
    public void RiskyEventWarningRemembersYesAndAsksAgainOnceTheEventsChange()
    {
        var entry = new Connection();
        entry.Events.BeforeConnectionEvent = ConnectionEventType.CommandLine;
        entry.Events.BeforeConnectionEventInfo.CommandLine = "true";
        // Execute makes the warning ask before a risky event runs.
        Sessions.Open(entry).DataSourceSettings.RiskyEvents = RiskyEvents.Execute;

        // Polling starts before the call because the call blocks until the dialog is answered.
        Task<string> no = Gui.Answer(ResponseType.No);
        EventManager.CheckEventSecurityWarning(entry);
        // No returns without throwing and stores nothing.
        Assert.Equal(MsgResources.EntryContainsCommandLineScriptEventDoYouWantToContinue, no.Result);
        Assert.Empty(OptionManager.OptionExtension.EventHash);

        Task<string> yes = Gui.Answer(ResponseType.Yes);
        EventManager.CheckEventSecurityWarning(entry);
        yes.Wait();
        // Yes stores one hash, keyed by the entry's ID.
        Assert.Equal(entry.ID, Assert.Single(OptionManager.OptionExtension.EventHash).ConnectionGuid);

        // Unchanged events must show no dialog; WithoutDialog fails after five seconds if one
        // appears.
        Gui.WithoutDialog(() =>
        {
            EventManager.CheckEventSecurityWarning(entry);
            return true;
        });

        // Closing the window cancels like the Cancel button.
        entry.Events.BeforeConnectionEventInfo.CommandLine = "false";
        Task<string> closed = Gui.Answer(ResponseType.DeleteEvent);
        Assert.Throws<UserCancelConnectionException>(() => EventManager.CheckEventSecurityWarning(entry));
        closed.Wait();
        // A cancel after a change also drops the hash stored earlier for the entry.
        Assert.Empty(OptionManager.OptionExtension.EventHash);
    }

    [Fact]
    public void ConnectionInitPromptFollowsTheModeAndChecksThePassCode()
    {
        var entry = new Connection();
        entry.Events.BeforeConnectionMessagePromptMode = EventMessagePromptMode.MessagePopup;
        entry.Events.BeforeConnectionPromptMessage = "Authorized use only";
        Sessions.Open(entry);

        // MessagePopup shows the prompt text; the dialog's text is what the task gives.
        Task<string> shown = Gui.Answer(ResponseType.Ok);
        Assert.True(EventManager.ExecuteOnConnectionInit(entry));
        Assert.Equal("Authorized use only", shown.Result);

        entry.Events.BeforeConnectionPassCode = "1234";
        // The right code with OK passes; a wrong code, or Cancel even with the right code,
        // refuses.
        foreach ((ResponseType response, string code, bool expected) in new[] { (ResponseType.Ok, "1234", true), (ResponseType.Ok, "0000", false), (ResponseType.Cancel, "1234", false) })
        {
            // The code is typed into the dialog's field before the response.
            Task<string> asked = Gui.Answer(response, code);
            Assert.Equal(expected, EventManager.ExecuteOnConnectionInit(entry));
            asked.Wait();
        }

        entry.Events.BeforeConnectionPassCode = null;
        entry.Events.BeforeConnectionMessagePromptMode = EventMessagePromptMode.InputDialog;
        entry.Events.BeforeConnectionEvent = ConnectionEventType.RestrictedEvent;
        Task<string> typed = Gui.Answer(ResponseType.Ok, "ticket 42");
        Assert.True(EventManager.ExecuteOnConnectionInit(entry));
        typed.Wait();
        // The typed text is kept with true as the entry's prompt variable.
        Assert.Equal((true, "ticket 42"), entry.Events.BeforeConnectionPromptVariable);

        Task<string> canceled = Gui.Answer(ResponseType.Cancel);
        // Cancel in the input dialog refuses the connection.
        Assert.False(EventManager.ExecuteOnConnectionInit(entry));
        canceled.Wait();

        // Mode None defers to the global option, which is None too.
        entry.Events.BeforeConnectionMessagePromptMode = EventMessagePromptMode.None;
        Assert.True(Gui.WithoutDialog(() => EventManager.ExecuteOnConnectionInit(entry)));

        // The global mode now applies because the entry's mode is None.
        OptionManager.Options.BeforeConnectionEventMessagePromptMode = EventMessagePromptMode.MessagePopup;
        Task<string> global = Gui.Answer(ResponseType.Ok);
        Assert.True(EventManager.ExecuteOnConnectionInit(entry));
        Assert.Equal("Authorized use only", global.Result);

        // A late prompt is not shown at connection init.
        entry.Events.BeforeConnectionPromptMessageLate = true;
        Assert.True(Gui.WithoutDialog(() => EventManager.ExecuteOnConnectionInit(entry)));
    }

    [Fact]
    public void RestrictedEventShowsItsMessageAndClipboardEventCopiesExpandedText()
    {
        var entry = new Connection();
        entry.Events.BeforeConnectionEvent = ConnectionEventType.RestrictedEvent;
        entry.Events.BeforeConnectionEventInfo.PromptMessage = "Restricted host";
        Sessions.Open(entry);

        // The restricted event shows its PromptMessage and goes on after OK.
        Task<string> shown = Gui.Answer(ResponseType.Ok);
        Assert.True(EventManager.ExecuteOnBeforeConnect(entry, null));
        Assert.Equal("Restricted host", shown.Result);

        // The variable is process-wide, so the name is kept particular to this test.
        Environment.SetEnvironmentVariable("DIALOG_TESTS_TICKET", "42");
        entry.Events.BeforeConnectionEvent = ConnectionEventType.CopyInClipboard;
        entry.Events.BeforeConnectionEventInfo.CopyToClipboard = "ticket %DIALOG_TESTS_TICKET%";
        Assert.True(EventManager.ExecuteOnBeforeConnect(entry, null));
        // GTK clipboard calls belong on the GTK thread; WaitForText blocks until the text arrives.
        Assert.Equal("ticket 42", Gui.Run(() => Clipboard.Get(Gdk.Atom.Intern("CLIPBOARD", false)).WaitForText()));
    }

    [Fact]
    public void ServerOlderThan2020Point1IsWarnedAboutAndRefused()
    {
        Task<string> warned = Gui.Answer(ResponseType.Ok);
        // 2019.4 is below 2020.1, so a warning naming the minimum shows and the answer is false.
        Assert.False(RDMSManager.CheckServerVersion(new RDMSConnectionDataSource { ServerVersion = "2019.4.0.0" }));
        Assert.Equal(string.Format(MsgResources.DataSourceServerVersionCheckFailled, new Version(2020, 1, 0, 0)), warned.Result);

        // Exactly 2020.1.0.0 passes without a dialog.
        Assert.True(Gui.WithoutDialog(() => RDMSManager.CheckServerVersion(new RDMSConnectionDataSource { ServerVersion = "2020.1.0.0" })));
        // No version and a version that does not parse are both accepted.
        Assert.True(RDMSManager.CheckServerVersion(new RDMSConnectionDataSource()));
        Assert.True(RDMSManager.CheckServerVersion(new RDMSConnectionDataSource { ServerVersion = "next" }));
    }

    [Fact]
    public void ProfilesAreShownUnderTheInternalDebugLevelOnly()
    {
        // Under the default debug level neither call shows a dialog.
        Sessions.Open();
        Assert.True(Gui.WithoutDialog(() =>
        {
            ProfileManager.ShowProfiles();
            ProfileManager.ShowProfileTime("display");
            return true;
        }));

        OptionManager.Options.DebugLevel = DebugLevel.Internal;
        ProfileManager.StartProfile("display");
        Task<string> time = Gui.Answer(ResponseType.Ok);
        ProfileManager.ShowProfileTime("display");
        // The message reads "name: N ms" for the running profile.
        Assert.Matches(@"^display: \d+ ms$", time.Result);

        ProfileManager.StopProfile("display", false);
        Task<string> all = Gui.Answer(ResponseType.Ok);
        ProfileManager.ShowProfiles();
        // Each stored profile is its own line of the message.
        Assert.Matches(@"(^|\n)display: \d+ ms", all.Result);
    }
}
