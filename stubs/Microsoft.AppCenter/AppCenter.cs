// Stand-in for Microsoft.AppCenter: starting the SDK only logs the services named; nothing is sent anywhere.
using System.Diagnostics;

namespace Microsoft.AppCenter;

public static class AppCenter
{
    public static void Start(string appSecret, params Type[] services)
    {
        Trace.WriteLine($"AppCenter.Start: {string.Join(", ", services.Select(s => s.Name))}");
    }
}
