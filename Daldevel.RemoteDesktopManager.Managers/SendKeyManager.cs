using System.Collections.Generic;
using System.Diagnostics;
using System.Text.RegularExpressions;
using System.Threading;
using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

/// <summary>
/// Types into the focused window through xdotool.
/// </summary>
public static class SendKeyManager
{
    private static readonly Dictionary<string, string> keyNames = new()
    {
        ["ENTER"] = "Return", ["TAB"] = "Tab", ["ESC"] = "Escape", ["BACKSPACE"] = "BackSpace", ["DELETE"] = "Delete",
        ["UP"] = "Up", ["DOWN"] = "Down", ["LEFT"] = "Left", ["RIGHT"] = "Right", ["HOME"] = "Home", ["END"] = "End",
    };

    /// <summary>
    /// Types the macro's text with keyDelay milliseconds between keys; a key name in braces, such as
    /// {ENTER} or {TAB}, is pressed and followed by commandDelay milliseconds. $HOST$ and $USERNAME$
    /// come from the entry, $PASSWORD$ only when allowPassword.
    /// </summary>
    public static void Send(string macro, int keyDelay, int commandDelay, Connection connection, bool allowPassword)
    {
        string text = VariableManager.ExpandVariables(macro, connection);

        if (string.IsNullOrEmpty(text))
        {
            return;
        }

        if (allowPassword)
        {
            text = text.Replace("$PASSWORD$", connection.Password);
        }

        foreach (Match part in Regex.Matches(text, @"\{(\w+)\}|[^{]+|\{"))
        {
            if (part.Groups[1].Success)
            {
                string name = part.Groups[1].Value;
                RunXdotool("key", keyNames.TryGetValue(name.ToUpperInvariant(), out string keyName) ? keyName : name);
                Thread.Sleep(commandDelay);
            }
            else
            {
                RunXdotool("type", "--delay", keyDelay.ToString(), "--", part.Value);
            }
        }
    }

    private static void RunXdotool(params string[] arguments)
    {
        using Process process = Process.Start("xdotool", arguments);
        process.WaitForExit();
    }
}
