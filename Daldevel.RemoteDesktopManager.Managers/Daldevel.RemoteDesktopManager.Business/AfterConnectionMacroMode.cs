namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Whether the typing macro is the entry's own text or a macro entry found by its ID.
/// </summary>
public enum AfterConnectionMacroMode
{
    Macro,
    Example,
}
