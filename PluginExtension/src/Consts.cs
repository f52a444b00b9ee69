/*
 * Holds compile-time constants for the plugin: its license module id, a user PIN, logging and
 * error-reporting endpoints, and release and naming metadata.
 */
namespace Plugin.Extension
{
    public static class Consts
    {
        /// <summary>
        /// Being const, each value is copied into referencing assemblies at compile time, so
        /// changing one means rebuilding them.
        /// </summary>
        public const int PluginLicenseModuleId = 21016318;
        
        public const string IikoUserPin = "000000";

        public const string SentryDsn = "https://SENTRY_PUBLIC_KEY@sentry.braleria.example/49";

        public const string ElkUrl = "https://crm4rest.elk.braleria.example";

        public const string ReleaseVersion = "0.5.21";

        public const string ReleaseType = "dev";

        public const string ProjectName = "iiko-ixtano";

        public const string SourceName = "plugin";

        public const string PluginName = "IxtanoPlugin";
    }
}
