// Stand-in for the Awesome.Iiko.ViewSession library, which hosts the plug-in's views inside the host
// and is not served by any registry; it only logs its start and stop.
using Serilog;

namespace Awesome.Iiko.ViewSession
{
    public static class ViewSession
    {
        public static void Initialize()
        {
            Log.Information("View session started");
        }

        public static void Shutdown()
        {
            Log.Information("View session stopped");
        }
    }
}
