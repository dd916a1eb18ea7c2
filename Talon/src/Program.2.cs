/*
 * Starts the desktop application. It fixes the UI culture, starts startup JIT profiling, builds a
 * dependency-injection container through the generic host, then resolves MainForm from that
 * container and runs the message loop on it. The container is kept in a static property so other
 * code can resolve the same singletons. Any exception that escapes startup or the loop is logged
 * as fatal, and Main then returns.
 */
using System;
using System.Threading;
using System.Windows.Forms;
using QuadaLor.Core;
using Microsoft.Extensions.DependencyInjection;
using Microsoft.Extensions.Hosting;
using Prism.Events;
using RaptorData;
using ReceiverManager;

namespace Talon
{
    static class Program
    {
        /// <summary> 
        /// The main entry point for the application.
        /// </summary>
        [STAThread]
        private static void Main()
        {
            // The static _language field is initialized before Main runs, even though it is
            // declared further down.
            Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(_language);
            System.Runtime.ProfileOptimization.SetProfileRoot("C:MyAppFolder");

            // StartProfile has effect only after a profile root has been set, so the order of
            // these two calls matters.
            System.Runtime.ProfileOptimization.StartProfile("Startup.Profile");
            try
            {
                // Both calls must come before any window is created, which here happens when
                // MainForm is resolved below.
                Application.EnableVisualStyles();
                Application.SetCompatibleTextRenderingDefault(false);

                // The host is built but never started, so only its service container is used.
                ServiceProvider = CreateHostBuilder().Build().Services;
                Application.Run(ServiceProvider.GetRequiredService<MainForm>());
            }
            catch (Exception ex)
            {
                Logger.WriteLog(LogLevelEnum.Fatal, "Fatal error. Application will quit!", ex);
            }
        }
        private static readonly string _language = "en";

        public static IServiceProvider ServiceProvider { get; private set; }

        private static IHostBuilder CreateHostBuilder() =>
            Host.CreateDefaultBuilder()
                .ConfigureServices((context, services) => {
                    // Each singleton has one instance per container. MainForm and GpsStatusControl
                    // are transient, so every resolution creates a new one.
                    _ = services.AddSingleton<IProject, ProjectInfo>();
                    _ = services.AddSingleton<IProjectDataManager, ProjectFileDataHandler>();
                    _ = services.AddTransient<MainForm>();
                    _ = services.AddTransient<Talon.Controls.GpsStatusControl>();
                    _ = services.AddSingleton<IReceiverManager, ReceiverManager.ReceiverManager>();
                    _ = services.AddSingleton<IPositioningSystemService, PositioningSystemService>();
                    _ = services.AddSingleton<ILogger, Logger2>();
                    _ = services.AddSingleton<IDataCommunicationService, QuadaLor.Ethernet.Ethernet>();
                    _ = services.AddSingleton<IProjectSettingsService, TalonSettingsService>();

                    // Prism
                    _ = services.AddSingleton<IEventAggregator, EventAggregator>();
                }
                );
    }
}
