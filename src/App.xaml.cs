/*
 * Registers the executable under the current user's Run key if no entry exists, then keeps a
 * single running instance with a named mutex. The first instance owns the mutex, shows a notify
 * icon and starts an IPC server. A later instance uses an IPC client to set the remote object's
 * DATA flag and then exits.
 */
using System;
using System.IO;
using System.Threading;
using System.Windows;

namespace ActShortcuter
{
    public partial class App : System.Windows.Application
    {

        internal IpcServer IpcServer;

        IpcClient IpcClient;

        private Mutex mutex = new Mutex(false, "ActShorttcuter");

        private Component1 notifyIcon;


        /// <summary>
        /// The parent folder of the running assembly, with backslashes and colons turned into
        /// slashes, so "C:\Tools" becomes "C//Tools".
        /// </summary>
        internal static string SendData => System.IO.Directory.GetParent(System.Reflection.Assembly.GetExecutingAssembly().Location)
                                                              .FullName
                                                              .Replace("\\", "/")
                                                              .Replace(":", "/");

        private void Application_Startup(object sender, StartupEventArgs e)
        {
            try
            {
                var reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                var GetFilePath = (string)reg.GetValue(System.Windows.Forms.Application.ProductName);

                // A value is written only when none exists, so an entry that is already there is
                // left unchanged.
                if (GetFilePath == null)
                {
                    reg.SetValue(System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ExecutablePath);
                    reg.Close();
                }

                reg.Close();
                Console.WriteLine(GetFilePath);
            }
            catch (NullReferenceException)
            {
                var reg = Microsoft.Win32.Registry.CurrentUser.OpenSubKey(@"SOFTWARE\Microsoft\Windows\CurrentVersion\Run", true);
                reg.SetValue(System.Windows.Forms.Application.ProductName, System.Windows.Forms.Application.ExecutablePath);
                reg.Close();
            }

            // With no main window, the app must call Shutdown itself to end.
            ShutdownMode = System.Windows.ShutdownMode.OnExplicitShutdown;

            // A zero timeout tests ownership without blocking, and false means another process
            // already holds the mutex.
            if (!mutex.WaitOne(0, false))
            {
                mutex.Close();
                // Setting this to null makes Application_Exit skip releasing a mutex this instance
                // never owned.
                mutex = null;

                IpcClient = new IpcClient();
                IpcClient.RemoteObject.DATA = true;
                Shutdown();
            }
            else
            {
                notifyIcon = new Component1(this);

                IpcServer = new IpcServer();
            }
        }

        private void Application_Exit(object sender, ExitEventArgs e)
        {
            notifyIcon?.Dispose();

            if (mutex != null)
            {
                mutex.ReleaseMutex();
                mutex.Close();
            }
        }
    }
}
