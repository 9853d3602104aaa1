using System;

namespace Daldevel.Utils;

public static class VersionUtils
{
    /// <summary>
    /// True when the text parses as a Version, such as "2020.1.0.0".
    /// </summary>
    public static bool IsValid(string text)
    {
        return Version.TryParse(text, out _);
    }
}
