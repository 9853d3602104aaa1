using Daldevel.RemoteDesktopManager.Business;
using Xunit;

namespace Daldevel.RemoteDesktopManager.Managers.Tests;

public class EventRulesTests
{
    [Fact]
    public void ScriptsCommandLinesAndActionDocumentsAreTheRiskyEvents()
    {
        // Every member is checked, so a new event type must be risky here or nowhere.
        foreach (ConnectionEventType type in Enum.GetValues<ConnectionEventType>())
        {
            bool risky = type is ConnectionEventType.Script or ConnectionEventType.CommandLine or ConnectionEventType.OpenPostConnectActionDocument;
            Assert.Equal(risky, EventManager.IsRiskyEvent(type));
        }

        var entry = new Connection();
        entry.Events.BeforeConnectionEvent = ConnectionEventType.ExecuteMacroScript;
        entry.Events.AfterConnectionEvent = ConnectionEventType.CopyInClipboard;
        entry.Events.BeforeDisconnectionEvent = ConnectionEventType.RestrictedEvent;
        // Non-risky types in three slots leave the entry non-risky.
        Assert.False(EventManager.ContainsRiskyEvent(entry));

        // One risky type in any one of the four slots makes the entry risky.
        foreach (Action<ConnectionEvents> setRisky in new Action<ConnectionEvents>[]
                 {
                     e => e.BeforeConnectionEvent = ConnectionEventType.Script,
                     e => e.AfterConnectionEvent = ConnectionEventType.CommandLine,
                     e => e.BeforeDisconnectionEvent = ConnectionEventType.OpenPostConnectActionDocument,
                     e => e.AfterDisconnectionEvent = ConnectionEventType.CommandLine,
                 })
        {
            var riskyEntry = new Connection();
            setRisky(riskyEntry.Events);
            Assert.True(EventManager.ContainsRiskyEvent(riskyEntry));
        }
    }

    [Fact]
    public void InheritMeansAllowAndGlobalTakesTheRootEntrysValue()
    {
        ConnectionEngine engine = Sessions.Open();

        // A fresh session's setting answers Allow.
        Assert.Equal(RiskyEvents.Allow, EventManager.RiskyEvents(engine));

        engine.DataSourceSettings.RiskyEvents = RiskyEvents.Global;
        // Global with no root entry also gives Allow.
        Assert.Equal(RiskyEvents.Allow, EventManager.RiskyEvents(engine));
        engine.RootConnection = new Connection { RiskyEvents = RiskyEvents.Execute };
        Assert.Equal(RiskyEvents.Execute, EventManager.RiskyEvents(engine));

        engine.DataSourceSettings.RiskyEvents = RiskyEvents.Block;
        // The overload without an engine reads the session's engine changed above.
        Assert.Equal(RiskyEvents.Block, EventManager.RiskyEvents());
    }

    [Fact]
    public void OptionPolicyOrBlockingSettingsTurnEveryEventOff()
    {
        // Each blocker alone must turn every event off.
        Action<ConnectionEngine>[] blockers =
        {
            engine => OptionManager.Options.DisableAllEvents = true,
            engine => PolicyManager.Policy.ForceDisableAllSessionEvents = true,
            engine => engine.DataSourceSettings.RiskyEvents = RiskyEvents.Block,
            engine =>
            {
                engine.DataSourceSettings.RiskyEvents = RiskyEvents.Global;
                engine.RootConnection = new Connection { RiskyEvents = RiskyEvents.Block };
            },
        };

        foreach (Action<ConnectionEngine> block in blockers)
        {
            ConnectionEngine engine = Sessions.Open();
            block(engine);

            // Blocked events answer true, so that the session goes on, even for a missing entry.
            Assert.True(EventManager.ExecuteOnConnectionInit(null));
            Assert.True(EventManager.ExecuteOnBeforeConnect(null, null));
            Assert.True(EventManager.ExecuteOnAfterConnect(null, engine));
            Assert.True(EventManager.ExecuteOnAfterDisconnect(null));
            // Before-disconnect answers false when blocked, unlike the others.
            Assert.False(EventManager.ExecuteOnBeforeDisconnect(null));
        }

        ConnectionEngine open = Sessions.Open();
        open.DataSourceSettings.RiskyEvents = RiskyEvents.Global;
        open.RootConnection = new Connection { RiskyEvents = RiskyEvents.Execute };
        // With events allowed, a null entry gives false from init and after-disconnect.
        Assert.False(EventManager.ExecuteOnConnectionInit(null));
        Assert.False(EventManager.ExecuteOnAfterDisconnect(null));
        // After-connect takes the blocking from the engine passed in, not from the session.
        Assert.True(EventManager.ExecuteOnAfterConnect(null, new ConnectionEngine { DataSourceSettings = { RiskyEvents = RiskyEvents.Block } }));
    }
}
