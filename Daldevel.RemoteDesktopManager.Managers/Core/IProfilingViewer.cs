namespace Core;

/// <summary>
/// The caller's profiling window; it hands itself in through ProfileManager.Viewer.
/// </summary>
public interface IProfilingViewer
{
    bool Visible { get; }

    void LogProfiler(string text);

    void LogDebug(string text);
}
