using System.Configuration;

namespace VideoOS.RemoteClient.Application.Data.ConfigurationItems
{
    /// <summary>
    /// The program's settings (appSettings).
    /// </summary>
    public static class ClientApplicationConfiguration
    {
        /// <summary>
        /// Whether exception logs list the program's own plugins too; false when unset.
        /// </summary>
        public static bool IncludeAllPluginTypesInExceptionLog =>
            bool.TryParse(ConfigurationManager.AppSettings[nameof(IncludeAllPluginTypesInExceptionLog)], out bool include) && include;
    }
}
