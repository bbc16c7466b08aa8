using System.Configuration;

namespace DrasaVo
{
    /// <summary>
    /// The appSettings of the program's own config file (DrasaVo.exe.config).
    /// </summary>
    public static class AppConfiguration
    {
        private static Configuration Open()
        {
            // The file is reopened on every call, so a value saved by SetAppConfig reads back at
            // once. ConfigurationManager.AppSettings would stay cached.
            return ConfigurationManager.OpenExeConfiguration(typeof(AppConfiguration).Assembly.Location);
        }

        /// <summary>
        /// A missing key reads as "".
        /// </summary>
        public static string GetAppConfig(string key)
        {
            KeyValueConfigurationElement setting = Open().AppSettings.Settings[key];
            return setting == null ? "" : setting.Value;
        }

        public static void SetAppConfig(string key, string value)
        {
            Configuration config = Open();
            if (config.AppSettings.Settings[key] == null)
                config.AppSettings.Settings.Add(key, value);
            else
                config.AppSettings.Settings[key].Value = value;
            // Saves only what changed.
            config.Save(ConfigurationSaveMode.Modified);
        }
    }
}
