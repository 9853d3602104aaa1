using System;

namespace Daldevel.RemoteDesktopManager;

/// <summary>
/// The profiler levels the options turn on; several may be on at once.
/// </summary>
[Flags]
public enum ProfilerLevel
{
    Debug = 1,
    Remote = 2,
}
