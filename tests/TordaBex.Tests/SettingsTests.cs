/*
 * Tests the settings round trip: Global.SaveShelSettings writes the file that the ShellServices
 * configuration reads, and after Reload the options monitor reports the saved values. With no
 * file, the ShellSettings defaults apply.
 */
using Microsoft.Extensions.Options;
using TordaBex.Models.Settings;

namespace TordaBex.Tests
{
    public class SettingsTests
    {
        [Fact]
        public void SaveAndReloadGiveTheSavedSettingsToEveryMonitor()
        {
            using var shell = new ShellServices();
            var monitor = shell.Get<IOptionsMonitor<ShellSettings>>();
            var saved = new ShellSettings
            {
                TordaBexUrl = "http://till.test/",
                APIMUrl = "http://apim.test/prod",
                PDFDownloadFolder = Path.Combine(shell.Folder, "Signature"),
                SimpleSignerProgramPath = "/opt/signer/SimpleSigner",
                SimpleSignerArguments = "1 2 3",
                CleanUpPDF = "2 Days",
            };

            Global.SaveShelSettings(saved, false);
            // Reloads explicitly rather than waiting for the file watcher's change notice, so the
            // monitor's value is current before the assert.
            shell.Configuration.Reload();

            Assert.Equivalent(saved, monitor.CurrentValue);
        }

        [Fact]
        public void MissingSettingsFileGivesTheDefaults()
        {
            using var shell = new ShellServices();

            var current = shell.Get<IOptionsMonitor<ShellSettings>>().CurrentValue;

            // No settings were passed, so no file exists and these values come from ShellSettings'
            // own defaults.
            Assert.Equal("https://pos.example/", current.TordaBexUrl);
            Assert.Equal("https://apim.example/prod", current.APIMUrl);
            Assert.Equal("Never", current.CleanUpPDF);
        }
    }
}
