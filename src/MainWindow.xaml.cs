using TordaBex.Models.Settings;
using TordaBex.Pages;
using Microsoft.Extensions.Options;
using Serilog;
using System.Windows;

namespace TordaBex
{
    /// <summary>
    /// Shows the till page in its frame, and the settings and logging pages on their buttons.
    /// </summary>
    public partial class MainWindow : Window
    {
        private readonly TordaBexPage _tordaBexPage;
        private readonly SettingsPage _settingsPage;
        private readonly LoggingPage _loggingPage;
        private readonly IOptionsMonitor<ShellSettings> _shellSettingsMonitor;

        public MainWindow(TordaBexPage tordaBexPage, SettingsPage settingsPage, LoggingPage loggingPage,
                            IOptionsMonitor<ShellSettings> shellSettingsMonitor)
        {
            _tordaBexPage = tordaBexPage;
            _settingsPage = settingsPage;
            _loggingPage = loggingPage;
            _shellSettingsMonitor = shellSettingsMonitor;

            InitializeComponent();

            MainFrame.Navigate(_tordaBexPage);
        }

        /// <summary>
        /// Shows the till page again. An empty key comes after a settings save, so the till page is
        /// first reloaded from the saved POS Url; any other key only returns.
        /// </summary>
        public void SetTordaBexPage(string page)
        {
            try
            {
                if (page == "")
                {
                    _tordaBexPage.webView.CoreWebView2?.Navigate(_shellSettingsMonitor.CurrentValue.TordaBexUrl);
                }
            }
            catch (Exception ex)
            {
                Log.Error($"SetTordaBexPage: {ex.Message}");
            }

            MainFrame.Navigate(_tordaBexPage);
        }

        private void BtnSettings_Click(object sender, RoutedEventArgs e)
        {
            MainFrame.Navigate(_settingsPage);
        }

        private void BtnLogging_Click(object sender, RoutedEventArgs e)
        {
            MainFrame.Navigate(_loggingPage);
        }
    }
}
