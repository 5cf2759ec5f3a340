/*
 * Lets only one copy of the app run. The first process holds a named mutex and runs the WPF
 * application. Any later process hands its first command-line argument to the running copy through
 * a temp file and a broadcast window message, then exits.
 */
using System.Windows;
using Zennetro.ViewModel;
using Zennetro.View;
using System;
using System.Linq;
using System.Windows.Interop;
using System.IO;
using System.Runtime.InteropServices;
using System.Threading;
using Zennetro.Service;
using App.Strings;

namespace App.Startup
{
    internal class NativeMethods
    {
        /// <summary>
        /// 65535 is the HWND_BROADCAST handle, so PostMessage sends to every top-level window.
        /// </summary>
        public const int HwndBroadcast = 65535;

        public static readonly string MessageFilePath = System.IO.Path.GetTempPath() + StringTable.GetText1();

        [DllImport("user32", EntryPoint = "PostMessage")]
        public static extern bool PostMessage(IntPtr hWnd, int msg, IntPtr wParam, IntPtr lParam);

        [DllImport("user32", EntryPoint = "RegisterWindowMessage")]
        public static extern int RegisterWindowMessage(string name);

        /// <summary>
        /// Registering the same name returns the same message id in every process, which is how
        /// sender and receiver agree on it.
        /// </summary>
        public static readonly int ActivateMessage = RegisterWindowMessage(StringTable.GetText2());
    }

    internal static class SingleInstance
    {
        /// <summary>
        /// Application Entry Point.
        /// </summary>
        [System.STAThreadAttribute()]
        private static void Main()
        {
            // A zero timeout makes this a non-blocking test; a second process fails it while the
            // first still holds the mutex.
            if (SingleInstanceMutex.WaitOne(TimeSpan.Zero, true))
            {
                var app = new ZennetroDesktop.App();
                app.InitializeComponent();
                app.Run();
                SingleInstanceMutex.ReleaseMutex();
            }
            else
            {
                string[] args = System.Environment.GetCommandLineArgs();

                if (args.Count() > 1)
                {
                    // Written before the broadcast because the receiver reads the file when the
                    // message arrives. Only the first argument is passed on, as a full path
                    // because the receiver runs in its own working folder.
                    File.WriteAllText(NativeMethods.MessageFilePath, Path.GetFullPath(args[1]));
                }

                NativeMethods.PostMessage((IntPtr)NativeMethods.HwndBroadcast, NativeMethods.ActivateMessage, IntPtr.Zero, IntPtr.Zero);
            }
        }

        private static Mutex SingleInstanceMutex = new Mutex(true, StringTable.GetText3());
    }

}
