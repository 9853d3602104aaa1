using Daldevel.RemoteDesktopManager.Business;

namespace Daldevel.RemoteDesktopManager.Managers;

public static class ActionManager
{
    /// <summary>
    /// Fills in the password, pass code and prompt message that the current data source hands out
    /// apart from the entry.
    /// </summary>
    public static void ResolveSensitivesAndPasswords(Connection connection)
    {
        if (!DataSourceManager.CurrentUIDataSource.SensitiveEntries.TryGetValue(connection.ID, out Connection sensitive))
        {
            return;
        }

        connection.Password = sensitive.Password;
        connection.Events.BeforeConnectionPassCode = sensitive.Events.BeforeConnectionPassCode;
        connection.Events.BeforeConnectionPromptMessage = sensitive.Events.BeforeConnectionPromptMessage;
    }
}
