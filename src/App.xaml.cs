using TordaBex.Functions;
using TordaBex.Models.Logging;
using TordaBex.Pages;
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using System;
using System.IO;
using System.Text;
using System.Threading;
using System.Threading.Tasks;
using System.Windows;
using Serilog;
using TordaBex.Models.Settings;

namespace TordaBex
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : System.Windows.Application
    {

        public ServiceCollection serviceCollection = new ServiceCollection();  
        private CancellationTokenSource cancellationTokenSource = new CancellationTokenSource();
        public System.IServiceProvider ServiceProvider { get; private set; }
        public IConfiguration Configuration { get; private set; }



        protected override void OnStartup(StartupEventArgs e)
        {
            try
            {
                //create logger
                Global.tordaBexInMemorySink = new TordaBexInMemorySink();
                Log.Logger = new LoggerConfiguration()
                    .WriteTo.Sink(Global.tordaBexInMemorySink)
                    .CreateLogger();

                // For example, a profile folder of C:\Users\name gives
                // C:\Users\name\TordaBex\Settings.
                string folder =Environment.GetFolderPath(Environment.SpecialFolder.UserProfile);
                folder += "\\TordaBex\\Settings";
                Global.ShellSettingsFolder = folder;
                // SetBasePath below fails if the folder does not exist, so it is created before
                // the configuration is built.
                if (!Directory.Exists(folder))
                {
                    Directory.CreateDirectory(folder);
                }

                var filename = Global.ShellSettingsFile;

                //ASP.NET Core 구현하지 않았기 때문에 appsettings.json을 TordaBex 루트에 파일만 복사 해놓고 Configuration을 설정한다.
                //이렇게 구현을 해야지만 내가 원하는 config.ini파일을 프로그램 설치 디렉토리에 복사 되었을 때 
                //사용자가 LocalInstaller로 설치를 해도 config 쓰기가 가능해진다. 시스템 에러를 방지하기 위해 
                //UserProfiles 디렉토리에 파일을 만들어 저장한다.

                //It is because of ASP.NET Core not implemented with this app. That is why appsettings.json is copied on the TordaBex root, and set up Configuration with this code.
                //If appsettings.json file located in the TordaBex root, that does not have ASP.NET Core App at the project and C# file, it works well.
                //If appsettings.json file is located in the app publish output folder and try to write configuration (need OnSave) file with System.Text and IO, 
                //if user uses LocalInstaller to install TordaBex APP, SYSTEM ERROR permission access denied occurs.
                //To avoid this error, make a file that is configured with  in the user profiles.
                var configBuilder = new ConfigurationBuilder()
                    .SetBasePath(folder)
                    .AddJsonFile(filename, optional: true, reloadOnChange: true)
                    .Build();
                // The file is optional, so a missing settings file gives an empty section and
                // ShellSettings keeps its defaults; reloadOnChange lets options monitors see later
                // edits to the file.
                serviceCollection.Configure<ShellSettings>(configBuilder.GetSection("ShellSettings"));
                // The generic overload registers this under IConfigurationRoot, the static type
                // returned by Build, so that is the type consumers must resolve.
                serviceCollection.AddSingleton(configBuilder);

                //services
                ConfigureServices(serviceCollection);
               
                //청구서 UTF-8, EUC-KR 인코딩 지원하기 위한 코드
                Encoding.RegisterProvider(CodePagesEncodingProvider.Instance);

                // Registrations made after this call are not seen by the provider, so every
                // service must be added above.
                ServiceProvider = serviceCollection.BuildServiceProvider();
                var mainWindow = ServiceProvider.GetService<MainWindow>();
                mainWindow.Show();

                //청구서 PDF 파일 자동 삭제
                //Clean up invoice PDF files
                StartCleanUpPDF();

                Log.Information($"OnStartup: OK");
            }
            catch (Exception ex)
            {
                Log.Error($"OnStartup:" + ex.Message);
                MessageBox.Show("OnStartup: " + ex.ToString());
                // No window may be open, so the shell shuts down itself. If the provider was not
                // built yet, ServiceProvider stays null, so OnExit and StartCleanUpPDF check for null.
                Shutdown();
                return;
            }


        }


        /// <summary>
        /// Configures the services required for the application and adds them to the specified service collection.
        /// </summary>
        /// <param name="serviceCollection">The service collection to which the services will be added.</param>
        private void ConfigureServices(ServiceCollection serviceCollection)
        {
            //Window 등록
            serviceCollection.AddSingleton(typeof(MainWindow));

            //Page 등록
            serviceCollection.AddSingleton(typeof(TordaBexPage));
            serviceCollection.AddSingleton(typeof(SettingsPage));
            serviceCollection.AddSingleton(typeof(LoggingPage));

            //Serilog logging 사용
            serviceCollection.AddSingleton<TordaBexInMemorySink>();

            //Service 등록
            serviceCollection.AddSingleton<IHttpClientFunctions, HttpClientFunctions>();
            // It is a singleton, so OnExit closes the same instance that the pages resolved.
            serviceCollection.AddSingleton<IHandlePOSShellCommand, HandlePOSShellCommand>();
            serviceCollection.AddSingleton<ICleanUp, CleanUp>();

            // This registers IHttpClientFactory for services that take it in their constructors.
            serviceCollection.AddHttpClient();

        }

        /// <summary>
        /// Periodically cleans up invoice PDF files over time using a background task.
        /// </summary>
        /// <remarks>This method initiates a fire-and-forget background task that runs periodically to
        /// clean up invoice PDF files. The task uses the current cancellation token from the cancellation token source
        /// to allow responsive cancellation. This helps maintain system performance by removing outdated or unneeded PDF
        /// files without blocking the main thread.</remarks>
        private void StartCleanUpPDF()
        {
            ICleanUp cleanUpService;
            try
            {
                if (ServiceProvider != null)
                {
                    cleanUpService = ServiceProvider.GetService<ICleanUp>();
                    if (cleanUpService != null)
                    {
                        // Task.Run keeps the cleanup loop off the UI thread; the token is
                        // cancelled in OnExit.
                        _ = Task.Run(() => cleanUpService.RunAsync(cancellationTokenSource.Token));
                    }
                }
            }
            catch (Exception)
            {
            }

        }

        /// <summary>
        /// Handles application exit cleanup by invoking shutdown logic on registered shell services and canceling
        /// ongoing background tasks.
        /// </summary>
        /// <param name="e">The event data associated with the application exit event.</param>
        protected override void OnExit(ExitEventArgs e)
        {
            if (ServiceProvider != null)
            {

                var handlePOSShellCommand = ServiceProvider.GetService<IHandlePOSShellCommand>();
                if (handlePOSShellCommand != null)
                {
                    handlePOSShellCommand.Close();
                }

                // Passing true makes the first exception thrown by a registered callback propagate
                // immediately, and the remaining callbacks are not run.
                cancellationTokenSource.Cancel(true);
            }

            base.OnExit(e);
        }
    }


  
}
