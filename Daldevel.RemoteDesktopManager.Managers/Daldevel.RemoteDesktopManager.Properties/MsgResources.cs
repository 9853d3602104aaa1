namespace Daldevel.RemoteDesktopManager.Properties;

/// <summary>
/// The messages shown to users; {0} takes the value named by the X in a name.
/// </summary>
public static class MsgResources
{
    /// <summary>
    /// The name has no X, yet the text takes {0}: the oldest supported server version.
    /// </summary>
    public static string DataSourceServerVersionCheckFailled => "This data source server is older than version {0}, the oldest version supported. Please upgrade the server.";

    /// <summary>
    /// No placeholder, so it can be shown without string.Format.
    /// </summary>
    public static string EntryContainsCommandLineScriptEventDoYouWantToContinue => "This entry contains a command line or script event. Do you want to continue?";

    public static string ExecutingMacroForX => "Executing the typing macro for {0}";

    /// <summary>
    /// {0} is the port number.
    /// </summary>
    public static string TheHostIsUnreachableOnPortX => "The host is unreachable on port {0}.";

    /// <summary>
    /// {0} is the port number.
    /// </summary>
    public static string TryingToReachHostOnPortX => "Trying to reach the host on port {0}...";

    public static string UnableToExecuteMacroXYouDoNotHaveTheRequiredRights => "Unable to execute the macro {0}: you do not have the required rights.";

    /// <summary>
    /// Shown in the wait window while port knocks are sent.
    /// </summary>
    public static string WaitingForPortKnock => "Knocking on the host's ports...";

    public static string WakeOnLANFailedPleaseVerifyYourSettings => "Wake-on-LAN failed. Please verify your settings.";

    /// <summary>
    /// {0} is the code itself.
    /// </summary>
    public static string YourValidationCodeIsX => "Your validation code is {0}";
}
