/*
 * Compile-time constants for licensing, a user PIN, Sentry and ELK endpoints, and release and
 * naming labels.
 */
namespace Plugin.Extension
{
    public static class Consts
    {
        public const int PluginLicenseModuleId = 21016318;

        public const string IikoUserPin = "YOUR_USER_PIN";
        public const string SentryDsn = @"https://YOUR_SENTRY_KEY@sentry.braleria.example/65";

        public const string ElkUrl = @"https://crm4rest.elk.braleria.example";

        /// <summary>
        /// Const values are copied into referencing assemblies, which need rebuilding to see a
        /// change.
        /// </summary>
        public const string ReleaseVersion = "0.2.4";
        public const string ReleaseType = "dev";
        public const string ProjectName = @"iiko-alrotra";
        public const string SourceName = @"plugin";
        public const string PluginName = @"AlroTra";
    }
}
