using System;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class VariableManager
{
    /// <summary>
    /// Replaces each %NAME% with that environment variable; unknown names stay as written.
    /// </summary>
    public static string ExpandVariables(string text)
    {
        return text == null ? null : Environment.ExpandEnvironmentVariables(text);
    }

    /// <summary>
    /// Replaces $HOST$ and $USERNAME$ with the entry's values, then the environment variables.
    /// </summary>
    public static string ExpandVariables(string text, Connection connection)
    {
        return ExpandVariables(text?.Replace("$HOST$", connection.Host).Replace("$USERNAME$", connection.UserName));
    }
}
