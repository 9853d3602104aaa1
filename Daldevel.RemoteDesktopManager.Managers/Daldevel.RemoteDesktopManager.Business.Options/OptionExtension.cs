using System;

namespace Daldevel.RemoteDesktopManager.Business.Options;

/// <summary>
/// Options kept beside the user's options, such as remembered approvals.
/// </summary>
public class OptionExtension
{
    public EventHash[] EventHash { get; set; } = Array.Empty<EventHash>();
}
