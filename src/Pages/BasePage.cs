using System.Windows.Controls;

namespace TordaBex.Pages
{
    /// <summary>
    /// Base class of the shell's pages.
    /// </summary>
    public class BasePage : Page
    {
    }
}
