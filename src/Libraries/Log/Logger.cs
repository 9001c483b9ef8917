using System.Runtime.CompilerServices;

namespace velvivan.Libraries.Log;

/// <summary>
/// Writes one line per entry to the trace listeners, tagged with the level and the caller's file
/// and line.
/// </summary>
public class Logger
{
    public void Trace(string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0) =>
        Write("TRACE", message, null, file, line);

    public void Info(string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0) =>
        Write("INFO", message, null, file, line);

    public void Warn(string message, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0) =>
        Write("WARN", message, null, file, line);

    public void Error(string message, Exception ex = null, [CallerFilePath] string file = "", [CallerLineNumber] int line = 0) =>
        Write("ERROR", message, ex, file, line);

    private static void Write(string level, string message, Exception ex, string file, int line)
    {
        // The path may come from another OS (a Windows path written out by hand), so both
        // separators are cut.
        var name = file[(file.LastIndexOfAny(['/', '\\']) + 1)..];
        System.Diagnostics.Trace.WriteLine($"{DateTime.Now:HH:mm:ss.fff} {level} {name}:{line} {message}{(ex == null ? "" : System.Environment.NewLine + ex)}");
    }
}
