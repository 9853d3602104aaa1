using System;
using System.Collections.Generic;
using System.Linq;
using Core;
using Daldevel.RemoteDesktopManager.Business;
using Daldevel.RemoteDesktopManager.Business.Options;
using Daldevel.RemoteDesktopManager.Kernel;
using Daldevel.RemoteDesktopManager.Properties;
using Daldevel.Utils;
using Timer = System.Timers.Timer;
using System.Windows.Forms;

namespace Daldevel.RemoteDesktopManager.Managers
{
    public static class EventManager
    {
        /// <summary>
        /// Timer that carries the connection so the Elapsed handler knows which session's typing
        /// macro to run.
        /// </summary>
        private class MacroExecutionTimer : Timer
        {
            private readonly Connection connection;

            public MacroExecutionTimer(Connection connection)
            {
                this.connection = connection;
            }

            public Connection Connection
            {
                get { return this.connection; }
            }
        }

        /// <summary>
        /// Only acts when risky events resolve to Execute; under Allow or Block nothing is asked
        /// here.
        /// </summary>
        public static void CheckEventSecurityWarning(Connection connection)
        {
            //Risky script event but not blocked
            if (EventManager.RiskyEvents() == Business.RiskyEvents.Execute)
            {
                //check if event change
                List<EventHash> eventHashes = OptionManager.OptionExtension.EventHash.ToList();
                
                // The hash covers the whole serialized Events object, so any edit to any of the
                // four events (or their settings) invalidates the remembered approval and the
                // prompt shows again.
                string hash = UnsafeEncryptionManager.CreateHash(SerializationManager.SaveObjectToString(connection.Events));

                // Removing from the list inside the foreach is only valid because the loop breaks
                // right after; continuing the iteration would throw on the modified list.
                foreach (EventHash eventHash in eventHashes)
                {
                    if (eventHash.ConnectionGuid == connection.ID)
                    {
                        if (hash != eventHash.Hash)
                        {
                            //connection event change
                            eventHashes.Remove(eventHash);
                            OptionManager.OptionExtension.EventHash = eventHashes.ToArray();
                        }
                        else
                        {
                            // Same hash as last approved "continue and remember", so the warning
                            // is skipped for this entry.
                            return;
                        }

                        break;
                    }
                }

                // Reached when no hash exists for the entry or it was just dropped because the
                // events changed. Yes remembers, No continues once without storing, Cancel aborts.
                DialogResult result = UIManager.ShowYesNoCancelMessage(ImageResources.GetSectionImage(SvgNames.Warning), MsgResources.EntryContainsCommandLineScriptEventDoYouWantToContinue, UIResources.butContinueAndRemember,
                    UIResources.butContinue,UIResources.lblCancel);
                
                if (result == DialogResult.Yes)
                {
                    EventHash eventHash = new EventHash() {ConnectionGuid = connection.ID,Hash = hash};
                    eventHashes.Add(eventHash);
                    OptionManager.OptionExtension.EventHash = eventHashes.ToArray();
                }

                if (result == DialogResult.Cancel)
                {
                    // Cancel aborts the connection through an exception rather than a return
                    // value, so callers must catch UserCancelConnectionException.
                    throw new UserCancelConnectionException();
                }
            }
        }

        /// <summary>
        /// True if any of the four session events is a script, command line or post-connect action
        /// document.
        /// </summary>
        public static bool ContainsRiskyEvent(Connection connection)
        {
            if (EventManager.IsRiskyEvent(connection.Events.AfterConnectionEvent))
            {
                return true;
            }
            if (EventManager.IsRiskyEvent(connection.Events.AfterDisconnectionEvent))
            {
                return true;
            }
            if (EventManager.IsRiskyEvent(connection.Events.BeforeConnectionEvent))
            {
                return true;
            }
            if (EventManager.IsRiskyEvent(connection.Events.BeforeDisconnectionEvent))
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// Returns true when events are disabled so the connection still proceeds; false only for a
        /// null connection.
        /// </summary>
        public static bool ExecuteOnAfterConnect(Connection connection, ConnectionEngine engine)
        {
            if (CannotExecuteCommands(engine))
            {
                LogIgnoredSessionsEvents();
                return true;
            }

            if (connection == null)
            {
                return false;
            }

            // The typing macro is started after the after-connect event, and runs later on a timer
            // rather than inline.
            Execute(connection.Events.GetAfterConnectEvent(), connection, null, engine);

            if (!connection.Events.AfterConnectionTypingMacroEnabled)
            {
                return true;
            }
            
            ExecuteTypingMacro(connection);

            return true;
        }

        public static bool ExecuteOnAfterDisconnect(Connection connection)
        {
            if (CannotExecuteCommands())
            {
                LogIgnoredSessionsEvents();
                return true;
            }

            if (connection == null)
            {
                return false;
            }

            ConnectionEventInfo info = connection.Events.GetAfterDisconnectEvent();

            // Check-in is triggered before the after-disconnect event runs, using the data source
            // copy of the entry found by ID.
            ActionService.CheckInAutomatically(EngineCurrencyManager.DataSourceEngine.FindConnection(connection.ID));
            
            var result = Execute(info, connection);

            if (!ArrayUtils.IsNullOrEmpty(connection.Events.AfterDisconnectionPortKnocks))
            {
                PortKnockManager.Knock(new PortKnockInfo()
                {
                    Host = connection.Host,
                    Knocks = connection.Events.AfterDisconnectionPortKnocks,
                    VerboseLevel = connection.Events.AfterDisconnectionPortKnockVerboseLevel,
                    Interval = connection.Events.AfterDisconnectionPortKnockInterval * 1000, // convert second to milisecond
                    Protocol = connection.Events.AfterDisconnectionPortKnockProtocol
                });
                UIService.ShowWaitingForPortKnock();
            }

            return result;
        }

        /// <summary>
        /// Returns false when wake-on-LAN fails or the host never answers, which stops the
        /// connection even if the event itself succeeded.
        /// </summary>
        public static bool ExecuteOnBeforeConnect(Connection connection, OpenSessionComment prompt)
        {
            if (CannotExecuteCommands())
            {
                LogIgnoredSessionsEvents();
                return true;
            }

            if (connection == null)
            {
                return false;
            }

            // The before-connect event runs before wake-on-LAN and port knocking, so it cannot
            // depend on the host being awake.
            var result = Execute(connection.Events.GetBeforeConnectEvent(), connection, prompt);
          
            switch (connection.Events.BeforeConnectionPowerOnMode)
            {
                case BeforeConnectionPowerOnMode.None:
                    break;
                case BeforeConnectionPowerOnMode.Wol:
                    if (!PingManager.WakeUp(connection))
                    {
                        UIService.ShowErrorMessage(MsgResources.WakeOnLANFailedPleaseVerifyYourSettings);
                        return false;
                    }

                    int port;
                    // A port below 1 means none was set, so the connection type's default port is
                    // probed instead.
                    if (connection.HostPort < 1)
                    {
                        port = ConnectionTypeManager.GetDefaultPort(connection);
                    }
                    else
                    {
                        port = connection.HostPort;
                    }

                    bool portScanResult = false;
                    UIService.ShowWaitProgress(string.Format(MsgResources.TryingToReachHostOnPortX,port), () =>
                    {
                        int retryCount = 0;
                        // The condition allows retry count plus one attempts; with a retry count
                        // of 2 the port is scanned up to 3 times.
                        while (!portScanResult && retryCount <= connection.Events.BeforeConnectionWOLRetryCount)
                        {
                            retryCount = retryCount + 1;
                            portScanResult = PingManager.ExecutePortScan(connection.Host, port, connection.Events.BeforeConnectionWOLPortScanTimeout);
                        }
                    });

                    if (!portScanResult)
                    {
                        UIService.ShowErrorMessage(string.Format(MsgResources.TheHostIsUnreachableOnPortX,port));
                        return false;
                    }
                    break;
            }

            if (!ArrayUtils.IsNullOrEmpty(connection.Events.BeforeConnectionPortKnocks))
            {
                PortKnockManager.Knock(new PortKnockInfo(){
                    Host = connection.Host,
                    Knocks = connection.Events.BeforeConnectionPortKnocks,
                    VerboseLevel = connection.Events.BeforeConnectionPortKnockVerboseLevel,
                    Interval = connection.Events.BeforeConnectionPortKnockInterval * 1000, // convert second to milisecond
                    Protocol = connection.Events.BeforeConnectionPortKnockProtocol
                });
                UIService.ShowWaitingForPortKnock();
            }

            return result;
        }

        public static bool ExecuteOnBeforeDisconnect(Connection connection)
        {
            // Unlike the other handlers, the null check comes before the disabled-events check, so
            // a null connection returns false even when events are disabled.
            if (connection == null)
            {
                return false;
            }

            if (CannotExecuteCommands())
            {
                LogIgnoredSessionsEvents();
                return true;
            }

            return Execute(connection.Events.GetBeforeDisconnectEvent(), connection);
        }

        public static bool ExecuteOnConnectionInit(Connection connection)
        {
            if (CannotExecuteCommands())
            {
                LogIgnoredSessionsEvents();
                return true;
            }

            if (connection == null)
            {
                return false;
            }

            // When the prompt is set to appear late it is skipped here and this step returns true.
            return connection.Events.BeforeConnectionPromptMessageLate || EventManager.PromptBeforeConnectionMessage(connection);
        }

        public static void ExecuteTypingMacro(Connection connection)
        {
            // Nothing to type: an empty inline macro or an empty referenced macro ID ends here
            // without starting a timer.
            if (connection.Events.AfterConnectionMode == AfterConnectionMacroMode.Macro && string.IsNullOrEmpty(connection.Events.AfterConnectionTypingMacro))
            {
                return;
            }

            if (connection.Events.AfterConnectionMode == AfterConnectionMacroMode.Example && string.IsNullOrEmpty(connection.Events.AfterConnectionTypingMacroID))
            {
                return;
            }

            MacroExecutionTimer executeTimer = new MacroExecutionTimer(connection);
            executeTimer.Elapsed += ExecuteTimer_Elapsed;
            // Initial delay is in seconds; 2 gives 2000 ms, plus 500 for non-browser sessions, so
            // 2500 ms.
            double interval = connection.Events.AfterConnectionTypingMacroInitialDelay * 1000;

            if (connection.ConnectionType != ConnectionType.Browser)
            {
                //we cannot know when the session is ready to receive keys
                //so add half a second delay
                interval += 500;
            }

            // A zero interval is replaced by 100 ms, since a timer needs a positive interval to
            // start.
            executeTimer.Interval = interval != 0 ? interval : 100;
            executeTimer.Start();
        }

        public static EventMessagePromptMode GetBeforeConnectionEventMessagePromptMode(Connection connection)
        {
            if (connection == null)
            {
                return EventMessagePromptMode.None;
            }

            // Any value other than the two explicit modes falls back to the global option.
            switch (connection.Events.BeforeConnectionMessagePromptMode)
            {
                case EventMessagePromptMode.MessagePopup:
                    return EventMessagePromptMode.MessagePopup;
                case EventMessagePromptMode.InputDialog:
                    return EventMessagePromptMode.InputDialog;
                default:
                    return OptionManager.Options.BeforeConnectionEventMessagePromptMode;
            }
        }

        /// <summary>
        /// Only these three types count as risky; macros, clipboard copies and messages are never
        /// flagged.
        /// </summary>
        public static bool IsRiskyEvent(ConnectionEventType eventType)
        {
            return eventType == ConnectionEventType.Script
                   || eventType == ConnectionEventType.CommandLine 
                   || eventType == ConnectionEventType.OpenPostConnectActionDocument;
        }

        public static bool PromptBeforeConnectionMessage(Connection connection)
        {
            
            if (connection == null)
            {
                return false;
            }

            // Sensitive values are resolved first so the prompt message and pass code can be read.
            if (DataSourceManager.CurrentUIDataSource.MustResolveSensitiveProperties)
            {
                ActionManager.ResolveSensitivesAndPasswords(connection);
            }

            ConnectionEvents events = connection.Events;
            EventMessagePromptMode mode = EventManager.GetBeforeConnectionEventMessagePromptMode(connection);
          
            switch (mode)
            {
                case EventMessagePromptMode.None:
                    return true;
                case EventMessagePromptMode.MessagePopup:
                    if (!string.IsNullOrEmpty(events.BeforeConnectionPromptMessage) && string.IsNullOrEmpty(events.BeforeConnectionPassCode))
                    {
                        UIService.ShowMessage(events.BeforeConnectionPromptMessage);
                        return true;
                    }

                    // With neither a message nor a pass code it passes straight through; otherwise
                    // the dialog result decides.
                    return string.IsNullOrEmpty(events.BeforeConnectionPromptMessage) && string.IsNullOrEmpty(events.BeforeConnectionPassCode) || UIService.PromptBeforeConnectionMessage(events);
                case EventMessagePromptMode.InputDialog:
                    // The input dialog only asks for a variable when the before-connect event is a
                    // restricted event; in other cases it proceeds without a prompt.
                    if (connection.Events.BeforeConnectionEvent == ConnectionEventType.RestrictedEvent)
                    {
                        IBeforeConnectionPromptResult variableResult = UIService.PromptBeforeConnectionMessageWithVariable(events, EventMessagePromptMode.InputDialog);
                        if (variableResult.Canceled)
                        {
                            return false;
                        }

                        connection.Events.BeforeConnectionPromptVariable = (true, variableResult.Variable);
                    }

                    return true;
            }

            return true;
        }

        public static RiskyEvents RiskyEvents(ConnectionEngine engine = null)
        {
            if (engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            // Inherit is treated as Allow, and Global defers to the root connection's setting, or
            // allows as Inherit does when there is no root connection.
            if (engine.DataSourceSettings.RiskyEvents == Business.RiskyEvents.Inherit)
            {
                return Business.RiskyEvents.Allow;
            }

            if (engine.DataSourceSettings.RiskyEvents == Business.RiskyEvents.Global)
            {
                return engine.HasRootConnection ? engine.RootConnection.RiskyEvents : Business.RiskyEvents.Allow;
            }

            return engine.DataSourceSettings.RiskyEvents;

        }
        
        /// <summary>
        /// Events are off when disabled by option or policy, or when risky events are blocked
        /// directly or through the root connection. This blocks every event type, not only risky
        /// ones.
        /// </summary>
        private static bool CannotExecuteCommands(ConnectionEngine engine = null)
        {
            if (OptionManager.Options.DisableAllEvents || PolicyManager.Policy.ForceDisableAllSessionEvents)
            {
                return true;
            }

            if (engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            DataSourceSettings settings = engine.DataSourceSettings;


            if (settings.RiskyEvents == Business.RiskyEvents.Block)
            {
                return true;
            }

            if (settings.RiskyEvents == Business.RiskyEvents.Global && engine.HasRootConnection && engine.RootConnection.RiskyEvents == Business.RiskyEvents.Block)
            {
                return true;
            }

            return false;
        }

        /// <summary>
        /// A null info returns false; every other path returns true except a macro the user lacks
        /// rights to run.
        /// </summary>
        private static bool Execute(ConnectionEventInfo info, Connection connection, OpenSessionComment prompt = null, ConnectionEngine engine = null)
        {
            if (info == null)
            {
                return false;
            }

            if (engine == null)
            {
                engine = EngineCurrencyManager.DataSourceEngine;
            }

            switch (info.EventType)
            {
                case ConnectionEventType.None:
                    return true;
                case ConnectionEventType.CommandLine:
                    BusinessHelper.RunCommandLine(info.CommandLine, info.UseDefaultWorkingDirectory, null, info.WaitForExit, info.Timeout, info.RunAsAdmin, true, info.Pause, info.WaitBeforeStart);
                    return true;
                case ConnectionEventType.Script:
                    BusinessHelper.RunCommandLine(info.ScriptFileName, info.UseDefaultWorkingDirectory, null, info.WaitForExit, info.Timeout, info.RunAsAdmin, true, info.Pause, info.WaitBeforeStart);
                    return true;
                case ConnectionEventType.RestrictedEvent:
                    if (!string.IsNullOrEmpty(info.PromptMessage))
                    {
                        UIService.ShowMessage(info.PromptMessage);
                    }
                    return true;
                case ConnectionEventType.ExecuteMacroScript:
                    Connection connectionExecuteMacro = engine.FindConnection(info.MacroScriptConnectionID);
                    // A referenced macro entry that no longer exists is ignored without failing
                    // the event.
                    if (connectionExecuteMacro == null)
                    {
                        return true;
                    }

                    // Without execute rights, temporary access is tried; any result other than
                    // newly granted access refuses the macro.
                    if (!engine.Role.CanExecute(connectionExecuteMacro) && TemporaryAccessManager.ValidateTemporaryAccess(connectionExecuteMacro, SecurityRoleRight.Execute, false, true, false, engine) != TemporaryAccessResult.SetTempAccess)
                    {
                        TrayNotifierManager.ShowStatusToolTip(ApplicationManager.Descriptor.ApplicationName, string.Format(MsgResources.UnableToExecuteMacroXYouDoNotHaveTheRequiredRights, connectionExecuteMacro.GetNameFormatted()), ImageResources.RibbonExecuteMacroLarge, false);
                        return false;
                    }

                    ActionService.ExecuteMacroScriptTool(connection, connectionExecuteMacro, ExecuteMacroScriptMode.Default, info.WaitForExit);
                    return true;

                case ConnectionEventType.CopyInClipboard:
                    ClipboardManager.Copy(VariableManager.ExpandVariables(info.CopyToClipboard));
                    return true;
            }

            return true;
        }

        private static void ExecuteTimer_Elapsed(object sender, System.Timers.ElapsedEventArgs e)
        {
            Timer current = sender as Timer;
            // Stopped first so the macro runs once; the timer would otherwise fire again every
            // interval.
            current.Stop();

            MacroExecutionTimer executionTimer = current as MacroExecutionTimer;

            if (executionTimer == null)
            {
                return;
            }

            switch (executionTimer.Connection.Events.AfterConnectionMode)
            {
                case AfterConnectionMacroMode.Macro:

                    if (!OptionManager.Options.DisableExecuteTypingMacroBalloon)
                    {
                        string message = string.Format(MsgResources.ExecutingMacroForX, executionTimer.Connection.GetNameFormatted());
                        TrayNotifierManager.ShowStatusToolTip(ApplicationService.ApplicationName, message,  ImageResources.RibbonExecuteMacroLarge, false);
                    }

                    SendKeyManager.Send(executionTimer.Connection.Events.AfterConnectionTypingMacro,
                        executionTimer.Connection.Events.AfterConnectionTypingMacroDelayValue,
                        executionTimer.Connection.Events.AfterConnectionTypingMacroCommandDelayValue, executionTimer.Connection,
                        executionTimer.Connection.AllowPasswordVariable && EngineCurrencyManager.EngineOrDefault(executionTimer.Connection).Context.AllowSendKeyPassword);

                    break;
                case AfterConnectionMacroMode.Example:
                    ActionService.ExecuteTypingMacro(
                        EngineCurrencyManager.DataSourceEngine.FindConnection(executionTimer.Connection.Events.AfterConnectionTypingMacroID),
                        ExecuteMacroScriptMode.Default, EngineCurrencyManager.EngineOrDefault(executionTimer.Connection));
                    break;
            }
        }

        private static void LogIgnoredSessionsEvents()
        {
            LogManager.LogDebug("Ignored session's events");
        }
    }
}
