/*
 * Runs the application as a single instance. The static constructor sets fixed instrument and
 * device identifiers on the shared support object, configures logging and reads command-line
 * switches. It also sets the thread culture from the saved display setting and initializes the
 * dispatcher helper. OnStartup claims a named mutex: the first process listens on a named event
 * and brings its main window forward when signalled, while any later process signals that event
 * and shuts down. Exit is logged, and unhandled exceptions are shown in a message box.
 */
using Ixtador.Wpf.Model;
using System;
using System.Globalization;
using System.Threading;
using System.Windows;
using System.Windows.Threading;


namespace AudioStarProConfigApp
{
    /// <summary>
    /// Interaction logic for App.xaml
    /// </summary>
    public partial class App : Application
    {
        public static readonly NLog.Logger log;
        public static readonly IEventAggregator ConfigEventAggregator = new EventAggregator();

        private EventWaitHandle eventWaitHandle;
        private Mutex mutex;
        /// <summary>
        /// The Global\ prefix places both kernel objects in the global namespace, so processes in
        /// different sessions share the same mutex and event.
        /// </summary>
        private static readonly String UniqueEventName = $@"Global\{new Guid("CB41967C-5305-4F74-B7EF-9463FFE62561")}";
        private static readonly String UniqueMutexName = $@"Global\{new Guid("33A98B11-618B-4C95-A75F-34F37914CCEF")}";

        static App()
        {

            // Each switch below is checked only for presence; any value given with it is ignored.
            var arg = new Helpers.Arguments(Environment.GetCommandLineArgs());

            string className = "ASP";
            Helpers.AppSupport.Instance.IsAsp = true;
            Helpers.AppSupport.Instance.GsiInstrument = (ushort)McdDotNET.Enums.Instrument.AudioStarProEx;
            Helpers.AppSupport.Instance.GsiDeviceType = (ushort)ConfigBase.Device.IxtadorDeviceType.AudioStarPro2;

            Helpers.AppSupport.Instance.ConfigureLogging(className);
            Helpers.AppSupport.Instance.InitializeLogging(className);

            if (arg["noencrypt"] != null)
                Helpers.AppSupport.Instance.NoEncryption = true;
            if (arg["clearpassword"] != null)
                Helpers.AppSupport.Instance.ClearPassword = true;

            // The logger is fetched only after logging has been configured and initialized above.
            log = ConfigBase.Logging.GsiLogger.Instance.GetLogger(typeof(App));
            // Both the formatting and UI cultures follow the user-scoped DisplayLCID setting.
            Thread.CurrentThread.CurrentCulture = Thread.CurrentThread.CurrentUICulture = new System.Globalization.CultureInfo(AudioStarProConfigApp.Properties.Settings.Default.DisplayLCID);
            GalaSoft.MvvmLight.Threading.DispatcherHelper.Initialize();
            AppDomain.CurrentDomain.UnhandledException += OnUnhandledException;
        }

        protected override void OnStartup(StartupEventArgs e)
        {
            // Requesting initial ownership together with isNewInstance tells whether this process
            // created the mutex, meaning no other instance held it.
            mutex = new Mutex(true, UniqueMutexName, out bool isNewInstance);
            eventWaitHandle = new EventWaitHandle(false, EventResetMode.AutoReset, UniqueEventName);

            GC.KeepAlive(mutex);
            if (isNewInstance)
            {
                // The background thread does not keep the process alive at exit. The auto-reset
                // event wakes WaitOne once per Set, so each later launch triggers one
                // bring-to-front.
                new Thread((ThreadStart)(() =>
                {
                    while (eventWaitHandle.WaitOne())
                    {
                        // The window can only be touched on the UI thread, so the call is
                        // marshalled to the dispatcher; the null check covers a main window not
                        // yet created.
                        Current.Dispatcher.BeginInvoke((Action)(() =>
                        {
                            ((View.MainWindow)Current.MainWindow)?.BringToForeground();
                        }));
                    }
                })) { IsBackground = true }.Start();

                log.Info("-- Application started --");
                log.Info(Environment.OSVersion.ToString());
                var version = System.Reflection.Assembly.GetExecutingAssembly().GetName().Version.ToString();
                var sAppName = Helpers.AppSupport.Instance.IsAsp ? Helpers.AppSupport.AspTitle : Helpers.AppSupport.PelloTitle;

                log.Info("{0}: ({1})", sAppName, version);
                base.OnStartup(e);
            }
            else
            {
                // The already-running instance is woken, and base.OnStartup is skipped so this
                // process opens no window.
                eventWaitHandle.Set();
                NLog.LogManager.Shutdown();
                this.Shutdown();
            }
        }

        protected override void OnExit(ExitEventArgs e)
        {
            log.Info("-- Application ended --");
            ConfigBase.Logging.GsiLogger.Instance.ShutdownLogger();
            base.OnExit(e);
        }

        static void OnUnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // Only Exception objects are reported, and nothing is logged here.
            if (e.ExceptionObject is Exception exc)
                MessageBox.Show(exc.Message, "Captured Unhandled Exception", MessageBoxButton.OK);
        }

        private void OnDispatcherUnhandledException(object sender, DispatcherUnhandledExceptionEventArgs e)
        {
            Exception exc = e.Exception;
            log.Warn(exc, "Captured unhandled exception.");

            // Showing the box can itself fail, so that failure is logged instead of escaping the
            // handler.
            try
            {
                MessageBox.Show(exc.Message, "Captured Unhandled Exception", MessageBoxButton.OK);
            }
            catch (Exception ex)
            {
                log.Error($"Failed to show Message Box because {ex.Message}.");
                log.Warn(ex);
            }
            // Marking the exception handled keeps the application running.
            e.Handled = true;
        }
    }
}
