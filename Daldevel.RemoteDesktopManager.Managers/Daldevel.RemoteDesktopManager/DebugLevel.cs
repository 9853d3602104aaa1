using System;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// The debug levels the options turn on; several may be on at once.
/// </summary>
[Flags]
public enum DebugLevel
{
    Internal = 1,
}
