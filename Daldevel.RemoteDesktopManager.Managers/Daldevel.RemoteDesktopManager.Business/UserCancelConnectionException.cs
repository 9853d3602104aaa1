using System;

namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// Thrown when the user cancels a connection at a prompt.
/// </summary>
public class UserCancelConnectionException : Exception
{
}
