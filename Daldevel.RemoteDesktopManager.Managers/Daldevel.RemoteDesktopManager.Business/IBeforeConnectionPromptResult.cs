namespace Daldevel.RemoteDesktopManager.Business;

/// <summary>
/// The answer to the before-connection prompt that asks for a value.
/// </summary>
public interface IBeforeConnectionPromptResult
{
    bool Canceled { get; }

    string Variable { get; }
}
