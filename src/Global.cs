using TordaBex.Models.Logging;
using TordaBex.Models.Settings;
using System.Text.Json;

namespace TordaBex
{
    /// <summary>
    /// Values shared by the whole shell: the log sink that the logging page reads and the settings
    /// file that App's configuration reads and the settings page writes.
    /// </summary>
    public static class Global
    {
        public static TordaBexInMemorySink tordaBexInMemorySink = new TordaBexInMemorySink();

        /// <summary>
        /// Set by App.OnStartup to %USERPROFILE%\TordaBex\Settings.
        /// </summary>
        public static string ShellSettingsFolder = "";

        /// <summary>
        /// The settings file in ShellSettingsFolder.
        /// </summary>
        public static string ShellSettingsFile = "appsettings.json";

        /// <summary>
        /// Writes the settings as {"ShellSettings": {...}}, the section App binds, over the
        /// settings file. The caller reloads the configuration afterwards.
        /// </summary>
        public static void SaveShelSettings(ShellSettings shellSettings, bool writeIndented)
        {
            var shellSettingsModel = new ShellSettingsModel { ShellSettings = shellSettings };
            var json = JsonSerializer.Serialize(shellSettingsModel, new JsonSerializerOptions { WriteIndented = writeIndented });
            File.WriteAllText(Path.Combine(ShellSettingsFolder, ShellSettingsFile), json);
        }
    }
}
