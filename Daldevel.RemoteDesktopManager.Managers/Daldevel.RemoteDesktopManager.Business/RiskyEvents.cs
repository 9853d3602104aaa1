namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// How risky session events are treated; Inherit and Global defer to another setting.
/// </summary>
public enum RiskyEvents
{
    Inherit,
    Global,
    Allow,
    Execute,
    Block,
}
