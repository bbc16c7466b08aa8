/*
 * Allows one running copy per named system mutex: the first launch owns it and opens the main
 * window with the command-line arguments, while a later launch signals the running copy and shuts
 * down.
 */
using System;
using System.Windows;
using System.Threading;

namespace DrasaVo
{
    /// <summary>
    /// Interaktionslogik für "App.xaml"
    /// </summary>
    public partial class App : Application
    {
        private Mutex mutex;
        private static string ClientId = "<client-id>";
        private void StartupApp(object sender, StartupEventArgs e)
        {
            String appName = "DrasaVo";
            bool createdNew;
            String[] arguments = Environment.GetCommandLineArgs();

            // Because initial ownership is requested, createdNew is true only for the process that
            // created the named mutex.
            mutex = new Mutex(true, appName, out createdNew);
            if (!createdNew)
            {
                // Broadcasts the show-me message to all top-level windows so the running copy can
                // react.
                WindowMethods.PostMessage((IntPtr)WindowMethods.HWND_BROADCAST, WindowMethods.WM_SHOWME, IntPtr.Zero, IntPtr.Zero);
                // This copy does not own the mutex, so OnExit must not release it.
                mutex = null;
                Shutdown();
                return;
            }

            MainWindow wnd = new MainWindow(arguments);
            wnd.Show();
        }

        protected override void OnExit(ExitEventArgs e)
        {
            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Dispose();
            }
            base.OnExit(e);
        }
    }
}
