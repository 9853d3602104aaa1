namespace Daldevel.RemoteDesktopManager.Business;

public class BeforeConnectionPromptResult : IBeforeConnectionPromptResult
{
    /// <summary>
    /// When true, Variable is null, as PromptBeforeConnectionMessageWithVariable builds it.
    /// </summary>
    public bool Canceled { get; set; }

    public string Variable { get; set; }
}
