/*
 * Holds compile-time settings used at startup: the license module id for the plugin attribute,
 * plus the project, source and release values attached to log events and Sentry reports.
 */
namespace Plugin
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;
        public const string SentryDsn = "https://YOUR_SENTRY_KEY@sentry.example/15";
        public const string ElkUrl = "https://logs.example";
        public const string ReleaseVersion = "10.12.34";
        public const string ReleaseType = "dev";
        public const string ProjectName = "iiko-sailplay";
        public const string SourceName = "plugin";
        public const string PluginName = "Plugin.SailPlayPlugin";
    }
}
