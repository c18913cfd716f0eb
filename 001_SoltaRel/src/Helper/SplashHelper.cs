/*
 * Runs the startup window on its own background STA thread with a separate dispatcher, so it keeps
 * responding while the caller's thread is busy. Show blocks until the window exists, and Close
 * queues the close onto the splash thread's dispatcher.
 */
using System;
using System.Threading;
using System.Windows.Threading;

namespace SoltaRel.Helper
{
    public class SplashHelper
    {
        private static StartupWindow _splashWindow;

        public static void Show()
        {
            if (_splashWindow != null)
                return;

            AutoResetEvent waitForCreation = new AutoResetEvent(false);

            Thread thread = new Thread(() =>
            {
                Dispatcher.CurrentDispatcher.BeginInvoke(new Action(() =>
                {
                    _splashWindow = new StartupWindow();
                    _splashWindow.Show();

                    waitForCreation.Set();
                }));

                // Starts the message loop that runs the queued creation and then serves the
                // window.
                Dispatcher.Run();
            });

            thread.Name = "Splash Thread";
            thread.IsBackground = true;
            thread.SetApartmentState(ApartmentState.STA);
            thread.Start();

            // Waiting ensures _splashWindow is set before Show returns.
            waitForCreation.WaitOne();
            waitForCreation.Dispose();
        }

        public static void Close()
        {
            if (_splashWindow == null)
                return;

            _splashWindow.Dispatcher.BeginInvoke(new Action(() =>
            {
                _splashWindow.Close();
                _splashWindow = null;
            }));
        }
    }
}
