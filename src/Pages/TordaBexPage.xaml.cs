using TordaBex.Functions;
using TordaBex.Models.Settings;
using Microsoft.Extensions.Options;
using Microsoft.Web.WebView2.Core;
using Serilog;

namespace TordaBex.Pages
{
    /// <summary>
    /// Shows the web till and hands every message it posts to the command handler, which answers
    /// through the same WebView2.
    /// </summary>
    public partial class TordaBexPage : BasePage
    {
        private readonly IHandlePOSShellCommand _handlePOSShellCommand;
        private readonly IOptionsMonitor<ShellSettings> _shellSettingsMonitor;

        public TordaBexPage(IHandlePOSShellCommand handlePOSShellCommand,
                                IOptionsMonitor<ShellSettings> shellSettingsMonitor)
        {
            _handlePOSShellCommand = handlePOSShellCommand;
            _shellSettingsMonitor = shellSettingsMonitor;

            InitializeComponent();

            InitializeAsync();
        }

        /// <summary>
        /// The WebView2 finishes initialising once the page is shown in the window.
        /// </summary>
        private async void InitializeAsync()
        {
            try
            {
                await webView.EnsureCoreWebView2Async();
                webView.CoreWebView2.WebMessageReceived += WebMessageReceived;
                webView.CoreWebView2.Navigate(_shellSettingsMonitor.CurrentValue.TordaBexUrl);
            }
            catch (Exception ex)
            {
                Log.Error($"TordaBexPage: {ex.Message}");
            }
        }

        /// <summary>
        /// The till posts the JSON text of a POSShellCommand. An unknown or unreadable command is
        /// logged and the shell keeps running.
        /// </summary>
        private void WebMessageReceived(object? sender, CoreWebView2WebMessageReceivedEventArgs e)
        {
            try
            {
                _handlePOSShellCommand.HandleCommand(webView, e.TryGetWebMessageAsString());
            }
            catch (Exception ex)
            {
                Log.Error($"WebMessageReceived: {ex.Message}");
            }
        }
    }
}
