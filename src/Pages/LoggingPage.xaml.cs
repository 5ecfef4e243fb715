using Serilog;
using System.Windows;

namespace TordaBex.Pages
{
    /// <summary>
    /// Shows the newest lines that Log.Logger wrote to Global's in-memory sink.
    /// </summary>
    public partial class LoggingPage : BasePage
    {
        public LoggingPage()
        {
            InitializeComponent();
        }

        /// <summary>
        /// Loaded runs each time the frame shows the page, so the lines are read again every time.
        /// </summary>
        private void LoggingPage_Loaded(object sender, RoutedEventArgs e)
        {
            lstLogLines.ItemsSource = Global.tordaBexInMemorySink.Events.ToList();
        }

        private void BtnBack_Click(object sender, RoutedEventArgs e)
        {
            try
            {
                var mainWindow = (MainWindow)Application.Current.MainWindow;

                mainWindow.SetTordaBexPage("LOGGING-BACK");
            }
            catch (Exception ex)
            {
                Log.Error($"LoggingPage Back: {ex.Message}");
            }
        }
    }
}
