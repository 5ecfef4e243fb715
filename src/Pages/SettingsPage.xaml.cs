/*
 * Shows the current ShellSettings in text boxes and a clean-up combo box, and writes the edited
 * values back. The constructor stores the configuration root and a snapshot of the settings,
 * builds the controls, then starts InitializeAsync to fill them. Save builds a new ShellSettings
 * from the controls, passes it to Global.SaveShelSettings, reloads configuration and calls
 * MainWindow.SetTordaBexPage. Cancel only calls SetTordaBexPage with a different argument.
 */
using TordaBex.Models.Settings;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.Options;
using Serilog;
using System;
using System.Windows;
using System.Windows.Controls;

namespace TordaBex.Pages
{
    public partial class SettingsPage : BasePage
    {
        private IConfigurationRoot _configuration;

        private ShellSettings _shellSettings;

        public SettingsPage(IConfigurationRoot configuration,
                                IOptionsMonitor<ShellSettings> shellSettingsMonitor)
        {
            _configuration = configuration;

            // Read once, so the page shows the values that were current when it was created.
            _shellSettings = shellSettingsMonitor.CurrentValue;


            InitializeComponent();

            InitializeAsync();
        }

        /// <summary>
        /// The short delay hands control back to the constructor first, and the rest resumes on the
        /// WPF dispatcher thread, where the controls can be touched. The items must be added before
        /// SelectedItem is set.
        /// </summary>
        public async void InitializeAsync()
        {
            await Task.Delay(10);

            CleanUpPFDItems();

            txtTordaBexUrl.Text = _shellSettings.TordaBexUrl;
            txtAPIMUrl.Text = _shellSettings.APIMUrl;
            txtPDFDownloadFolder.Text = _shellSettings.PDFDownloadFolder;
            txtSimpleSignerProgramPath.Text = _shellSettings.SimpleSignerProgramPath;
            txtSimpleSignerArguments.Text = _shellSettings.SimpleSignerArguments;
            // Selection matches by string equality. A stored value that is not in the list leaves
            // nothing selected, and saving then stores null, which CleanUp treats as Never.
            cbCleanUpPFD.SelectedItem = _shellSettings.CleanUpPDF;

        }

        private void BtnSave_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                Global.SaveShelSettings(new ShellSettings
                {
                    TordaBexUrl = txtTordaBexUrl.Text,
                    APIMUrl = txtAPIMUrl.Text,
                    PDFDownloadFolder = txtPDFDownloadFolder.Text,
                    SimpleSignerProgramPath = txtSimpleSignerProgramPath.Text,
                    SimpleSignerArguments = txtSimpleSignerArguments.Text,
                    CleanUpPDF = (string)cbCleanUpPFD.SelectedItem,
                }, false);

                // Re-reads the configuration sources so that options monitors, such as the one
                // CleanUp subscribes to, can receive the saved values.
                _configuration.Reload();

                var mainWindow = (MainWindow)Application.Current.MainWindow;

                mainWindow.SetTordaBexPage("");
            }
            catch (Exception ex)
            {
                // Failures are only logged, and the page stays open with the edits in place.
                Log.Error($"SettingPage Save: {ex.Message}");
            }
        }

        /// <summary>
        /// These texts must match the ones compared in CleanUp.CleanUpDownloadedFiles. Clearing
        /// first keeps repeated calls from adding duplicate entries.
        /// </summary>
        private void CleanUpPFDItems()
        {
            cbCleanUpPFD.Items.Clear();

            cbCleanUpPFD.Items.Add("Never");
            cbCleanUpPFD.Items.Add("1 Day");
            cbCleanUpPFD.Items.Add("2 Days");
            cbCleanUpPFD.Items.Add("3 Days");
            cbCleanUpPFD.Items.Add("1 Month");
            cbCleanUpPFD.Items.Add("2 Months");
            cbCleanUpPFD.Items.Add("3 Months");
            cbCleanUpPFD.Items.Add("6 Months");
            cbCleanUpPFD.Items.Add("1 Year");

        }

        private void BtnCancel_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var mainWindow = (MainWindow)Application.Current.MainWindow;

                mainWindow.SetTordaBexPage("SETTINGS-CANCEL");
            }
            catch (Exception ex)
            {
                Log.Error($"SettingPage Cancel: {ex.Message}");
            }
        }
    }
}
