using TELTATRO.Common.Logging;

namespace TELTATRO.UI.Tests;

/// <summary>
/// Keeps what is logged, so a test can see it.
/// </summary>
public class RecordingEventLogger : IEventLogger
{
    public List<Exception> Errors { get; } = [];

    public List<string> SystemMessages { get; } = [];

    public void AddToErrorLog(Exception exception) => Errors.Add(exception);

    public void AddToErrorLog(Exception exception, LogMetaData metaData) => Errors.Add(exception);

    public void AddToSystemLog(string message) => SystemMessages.Add(message);
}
