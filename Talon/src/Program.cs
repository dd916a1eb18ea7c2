/*
 * Starts the Windows Forms application. It sets the UI culture to English and starts a startup JIT
 * profile. It then builds a generic host whose dependency container registers the project,
 * receiver, positioning, logging, communication, settings and event services, and runs the main
 * form resolved from that container. Any exception that escapes setup or the message loop is
 * logged, and Main then returns.
 */
using QuadaLor.Core;
using QuadaLor.Ethernet;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Prism.Events;
using RaptorData;
using ReceiverManager;
using System;
using System.Runtime;
using System.Windows.Forms;
using Talon.Controls;

namespace Talon
{
    static class Program
    {
        public static IServiceProvider ServiceProvider { get; private set; }

        /// <summary>
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        static void Main()
        {
            // _language is a static readonly field, so its initializer has run before this first
            // use.
            System.Threading.Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_language);

            // jitter
            ProfileOptimization.SetProfileRoot("C:MyAppFolder");
            // StartProfile records which methods are compiled during startup; on later runs they
            // are compiled in the background from that profile.
            ProfileOptimization.StartProfile("Startup.Profile");

            try
            {
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // Kept in a static property so code outside the container can resolve services
                // from the same root provider.
                ServiceProvider = CreateHostBuilder().Build().Services;

                // Resolving MainForm through the container supplies its constructor dependencies;
                // Run blocks until the form closes.
                Application.Run(ServiceProvider.GetRequiredService<MainForm>());
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevelEnum.Error, "Fatal error. Application will quit!", ex);
            }
        }
        private static readonly string _language = "en";

        private static IHostBuilder CreateHostBuilder()
        {
            return Host.CreateDefaultBuilder()
                .ConfigureServices((context, services) =>
                {
                    // ---------- singletons ----------
                    services.AddSingleton<IProject, ProjectInfo>();
                    // Singletons give one shared instance per container, so every consumer sees
                    // the same project and project data handler.
                    services.AddSingleton<IProjectDataManager, ProjectFileDataHandler>();

                    // Transient registration creates a new instance on each resolve; MainForm is
                    // resolved once in Main.
                    services.AddTransient<MainForm>();
                    services.AddTransient<GpsStatusControl>();

                    // arrays
                    services.AddSingleton<IReceiverManager, ReceiverManager.ReceiverManager>();
                    // The receiver manager asks this before measuring whether the position is usable.
                    services.AddSingleton<Func<ResultStatus>>(MainForm.IsPositioningSystemOk);
                    // The static method itself is registered as the Func<ResultStatus> instance,
                    // so any consumer asking for that delegate type gets this check.
                    services.AddSingleton<IPositioningSystemService, PositioningSystemService>();
                    services.AddSingleton<ILogger, Logger2>();
                    services.AddSingleton<IDataCommunicationService, Ethernet>();
                    services.AddSingleton<IProjectSettingsService, TalonSettingsService>();

                    // A single aggregator is needed so that publishers and subscribers exchange
                    // events through the same instance.
                    services.AddSingleton<IEventAggregator, EventAggregator>();
                });
        }
    }
}
