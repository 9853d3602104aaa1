namespace Daldevel.RemoteDesktopManager.Properties;

/// <summary>
/// The texts of buttons and labels.
/// </summary>
public static class UIResources
{
    public static string butContinue => "Continue";

    public static string butContinueAndRemember => "Continue and remember";

    public static string lblCancel => "Cancel";
}
