/*
 * Each instance points Global.ShellSettingsFolder at a fresh temp folder and writes settings there
 * first when given. It then builds the configuration over that file, binds ShellSettings and
 * registers the HTTP and clean-up functions. Dispose releases the provider and the configuration,
 * then deletes the folder. Because the folder path is static, creating a second instance redirects
 * the first.
 */
using Microsoft.Extensions.Configuration;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Options;
using TordaBex.Functions;
using TordaBex.Models.Settings;

// Global's settings folder is static, so the tests run one at a time.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace TordaBex.Tests
{
    /// <summary>
    /// The services as App.OnStartup and ConfigureServices join them, over a settings folder of
    /// the test's own.
    /// </summary>
    public sealed class ShellServices : IDisposable
    {
        /// <summary>
        /// Created once per instance, with a random name under the system temp folder.
        /// </summary>
        public string Folder { get; } = Directory.CreateTempSubdirectory("tordabex-tests-").FullName;
        public IConfigurationRoot Configuration { get; }
        public ServiceProvider Provider { get; }

        public ShellServices(ShellSettings? settings = null, HttpMessageHandler? handler = null)
        {
            // Must come before the save and the configuration build, since both use this folder.
            Global.ShellSettingsFolder = Folder;
            if (settings != null)
            {
                Global.SaveShelSettings(settings, false);
            }

            // The file is optional, so a missing one leaves the ShellSettings section empty.
            // reloadOnChange keeps a watcher open until Dispose.
            Configuration = new ConfigurationBuilder()
                .SetBasePath(Folder)
                .AddJsonFile(Global.ShellSettingsFile, optional: true, reloadOnChange: true)
                .Build();
            var services = new ServiceCollection();
            services.Configure<ShellSettings>(Configuration.GetSection("ShellSettings"));
            services.AddSingleton(Configuration);
            services.AddSingleton<IHttpClientFunctions, HttpClientFunctions>();
            services.AddSingleton<ICleanUp, CleanUp>();
            services.AddHttpClient();
            if (handler != null)
            {
                // Replaces the primary handler of the default named client, so requests made
                // through it reach the test handler.
                services.AddHttpClient(Options.DefaultName).ConfigurePrimaryHttpMessageHandler(() => handler);
            }
            Provider = services.BuildServiceProvider();
        }

        public T Get<T>() where T : notnull => Provider.GetRequiredService<T>();

        public void Dispose()
        {
            Provider.Dispose();
            ((IDisposable)Configuration).Dispose();
            // Deleted last, after the provider and the configuration's watcher are released.
            Directory.Delete(Folder, true);
        }
    }
}
