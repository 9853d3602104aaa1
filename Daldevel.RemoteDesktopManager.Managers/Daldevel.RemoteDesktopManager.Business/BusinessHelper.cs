using System;
using System.Diagnostics;
using System.Threading;
using Daldevel.RemoteDesktopManager.Managers;

namespace Daldevel.RemoteDesktopManager.Business;

public static class BusinessHelper
{
    /// <summary>
    /// Appends ":port" when a port is given and the address holds none; "[::1]" counts as holding
    /// none.
    /// </summary>
    public static string AddPortToHost(string address, int port)
    {
        if (string.IsNullOrEmpty(address) || port < 1)
        {
            return address;
        }

        int schemeEnd = address.IndexOf("://", StringComparison.Ordinal);
        string host = schemeEnd < 0 ? address : address.Substring(schemeEnd + 3);

        return host.LastIndexOf(':') > host.LastIndexOf(']') ? address : $"{address}:{port}";
    }

    /// <summary>
    /// Runs the line through /bin/sh, as root through sudo when runAsAdmin. timeout and
    /// waitBeforeStart are in seconds; a timeout of 0 waits until the command ends. With pause the
    /// shell waits for Enter once the command has run.
    /// </summary>
    public static void RunCommandLine(string commandLine, bool useDefaultWorkingDirectory, string workingDirectory, bool waitForExit, int timeout, bool runAsAdmin, bool expandVariables, bool pause, int waitBeforeStart)
    {
        if (string.IsNullOrEmpty(commandLine))
        {
            return;
        }

        if (waitBeforeStart > 0)
        {
            Thread.Sleep(waitBeforeStart * 1000);
        }

        string script = expandVariables ? VariableManager.ExpandVariables(commandLine) : commandLine;

        if (pause)
        {
            script += "\nprintf 'Press Enter to continue...'; read -r _";
        }

        var startInfo = new ProcessStartInfo(runAsAdmin ? "sudo" : "/bin/sh")
        {
            UseShellExecute = false,
            WorkingDirectory = useDefaultWorkingDirectory || string.IsNullOrEmpty(workingDirectory) ? Environment.CurrentDirectory : workingDirectory,
        };

        if (runAsAdmin)
        {
            startInfo.ArgumentList.Add("/bin/sh");
        }

        startInfo.ArgumentList.Add("-c");
        startInfo.ArgumentList.Add(script);

        using Process process = Process.Start(startInfo);

        if (waitForExit)
        {
            process.WaitForExit(timeout > 0 ? timeout * 1000 : Timeout.Infinite);
        }
    }
}
