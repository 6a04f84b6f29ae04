/*
 * Starts the browser process: it sets up file logging, hooks the global exception and exit
 * handlers, checks the three command-line arguments, connects the service client, then builds the
 * main window for a region and shows it modally above another process's main window. Any failure
 * in these steps is logged as fatal and ends the application, and the exit handler flushes the log
 * last.
 */
using System;
using System.Diagnostics;
using System.IO;
using System.Windows;
using System.Windows.Interop;
using ZalroZa.Utils;
using Serilog;
using Serilog.Events;

namespace ZalroZa
{
    public partial class App : Application
    {
        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                // The logger-wide minimum of Warning filters first, so only Warning, Error and
                // Fatal events reach the file even though the sink itself accepts Verbose. The
                // file sits next to the executable, rolls daily or at 1 GB, and up to 31 files are
                // kept.
                Log.Logger = new LoggerConfiguration()
                             .MinimumLevel.Is(LogEventLevel.Warning)
                             .WriteTo.File(
                                 path:               Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "browser.log"),
                                 restrictedToMinimumLevel: LogEventLevel.Verbose,
                                 outputTemplate:     "{Timestamp:yyyy-MM-dd HH:mm:ss.fff zzz} [{Level:u3}] {Message:lj}{NewLine}{Exception}",
                                 fileSizeLimitBytes: 1024 * 1024 * 1024, //1GB
                                 rollOnFileSizeLimit: true,
                                 shared:             false,
                                 flushToDiskInterval: TimeSpan.FromSeconds(1),
                                 rollingInterval:    RollingInterval.Day,
                                 retainedFileCountLimit: 31)
                             .CreateLogger();

                AppDomain.CurrentDomain.UnhandledException  += CurrentDomain_UnhandledException;
                DispatcherUnhandledException                += App_DispatcherUnhandledException;
                Exit                                        += App_Exit;

                Log.Information("Browser application startup. ArgsCount: {ArgsCount}", e.Args.Length);

                // Argument order is fixed: index 0 is the service GUID, 1 is the owning process id
                // and 2 is the region setting. Any other count aborts startup through the catch
                // below.
                if (e.Args.Length != 3)
                {
                    Log.Warning("No required arguments passed. ArgsCount: {ArgsCount}", e.Args.Length);

                    throw new ArgumentException("No required arguments are passed.");
                }

                Client.Initialize(e.Args[0]);

                var regionConfig = new RegionConfig(e.Args[2]);

                Log.Debug("Client initialized for {Region}", regionConfig.Region);

                var window = new MainWindow(regionConfig);

                Log.Debug("Window initialized.");

                // Registered before the window is shown, so service callbacks that navigate can
                // reach it.
                MainWindowInstance.Initialize(window);

                // int.Parse throws on a non-numeric id and GetProcessById throws when no such
                // process is running; both land in the catch.
                var process = Process.GetProcessById(int.Parse(e.Args[1]));

                // Owning the other process's main window keeps this window above it.
                new WindowInteropHelper(window).Owner = process.MainWindowHandle;

                // Blocks here until the window closes.
                window.ShowDialog();
            }
            catch (Exception ex)
            {
                // Startup failures are logged and the application shuts down, so the process
                // does not keep running without any window.
                Log.Fatal(ex, "Application startup failed");
                Shutdown();
            }
        }

        private void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs args)
        {
            if (args.ExceptionObject is Exception ex)
            {
                Log.Fatal(ex, "Unhandled AppDomain exception. IsTerminating: {IsTerminating}", args.IsTerminating);
            }
            else
            {
                Log.Fatal("Unhandled AppDomain exception. IsTerminating: {IsTerminating}. ExceptionObject: {ExceptionObject}",
                          args.IsTerminating, args.ExceptionObject);
            }
        }

        private void App_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs args)
        {
            Log.Fatal(args.Exception, "Unhandled dispatcher exception");
            // Marking it handled keeps the dispatcher running instead of ending the process after
            // the log entry.
            args.Handled = true;
        }

        private void App_Exit(object sender, ExitEventArgs e)
        {
            Log.Information("Browser application exit. ExitCode: {ExitCode}", e.ApplicationExitCode);

            // Writes out events still buffered by the file sink, which otherwise flushes only once
            // a second.
            Log.CloseAndFlush();
        }
    }
}
