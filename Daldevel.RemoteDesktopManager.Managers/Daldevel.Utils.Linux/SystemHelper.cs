using System;

namespace Daldevel.Utils.Linux;

public class SystemHelper
{
    /// <summary>
    /// XDG_CURRENT_DESKTOP, such as "GNOME" or "KDE"; empty when unset.
    /// </summary>
    public string DesktopEnvironment => Environment.GetEnvironmentVariable("XDG_CURRENT_DESKTOP") ?? string.Empty;
}
