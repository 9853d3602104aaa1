namespace Daldevel.Utils.Linux;

/// <summary>
/// The system services of a Linux desktop.
/// </summary>
public static class Services
{
    public static SystemHelper SystemHelper { get; } = new();
}
