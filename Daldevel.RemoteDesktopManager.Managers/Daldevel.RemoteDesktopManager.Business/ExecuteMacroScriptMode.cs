namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// How a macro script is run.
/// </summary>
public enum ExecuteMacroScriptMode
{
    Default,
}
