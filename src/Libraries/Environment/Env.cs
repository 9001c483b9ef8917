using velvivan.Libraries.Log;
using velvivan.Libraries.Session;

namespace velvivan.Libraries.Environment;

/// <summary>
/// The process-wide environment that owns the logger. The one instance is the LocalEnv, so
/// Env.Instance and LocalEnv.Instance are the same object.
/// </summary>
public class Env
{
    public static Env Instance => LocalEnv.Instance;

    public Logger Log { get; } = new Logger();
}
