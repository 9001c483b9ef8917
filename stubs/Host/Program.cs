// Stand-in for the Android platform: starts the app and shows its screen as text (see README).
using Host;

var options = new HostOptions();
for (var i = 0; i < args.Length; i++)
{
    switch (args[i])
    {
        case "--offline": options.Offline = true; break;
        case "--store": options.StoreFile = args[++i]; break;
        default: options.Link = args[i]; break;
    }
}
// The app's log lines go to standard error, apart from the screen.
System.Diagnostics.Trace.Listeners.Add(new System.Diagnostics.TextWriterTraceListener(Console.Error));
var host = HostApp.Start(options);
while (true)
{
    Console.Write(host.WaitIdle());
    Console.Write("> ");
    try
    {
        if (!host.Command(Console.ReadLine())) break;
    }
    catch (Exception e)
    {
        Console.WriteLine($"! {e.GetBaseException().Message}");
    }
}
