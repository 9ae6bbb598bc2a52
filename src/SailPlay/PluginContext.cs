using Resto.Front.Api;

namespace Plugin.SailPlay
{
    /// <summary>
    /// What the integration takes from the host, kept for Main.
    /// </summary>
    public static class PluginContext
    {
        public static NotificationService Notifications { get; private set; }

        public static void Initialize()
        {
            Notifications = Resto.Front.Api.PluginContext.Notifications;
        }
    }
}
