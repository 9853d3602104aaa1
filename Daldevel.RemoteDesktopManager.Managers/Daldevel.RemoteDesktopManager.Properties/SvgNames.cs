namespace Daldevel.RemoteDesktopManager.Properties;

/// <summary>
/// The names of the SVG images.
/// </summary>
public static class SvgNames
{
    public const string Warning = "Warning";
}
