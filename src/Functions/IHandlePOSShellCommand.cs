/*
 * Contract for handling page commands from a WebView2 control and stopping running work.
 */
using Microsoft.Web.WebView2.Wpf;

namespace TordaBex.Functions
{
    public interface IHandlePOSShellCommand
    {
        void HandleCommand(WebView2 webView, string POSShellCommandDData);
        void Close();
    }
}
