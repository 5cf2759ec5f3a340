/*
 * Hosts the main window of the desktop app. The constructor fills the shared Controller state and
 * opens a file passed on the command line. Once the native window exists, it hooks the message
 * loop so that a later launch can bring this window forward and open another file. Button and
 * border handlers forward to Commands and Controller.
 */
using System;
using System.ComponentModel;
using System.Windows;
using System.Windows.Input;
using System.Windows.Interop;
using Zennetro.Service;
using Zennetro.View;
using Zennetro.ViewModel;
using System.Linq;
using System.IO;
using App.Strings;

namespace ZennetroDesktop
{
    /// <summary>
    /// Interaction logic for VIDesktop.xaml.
    /// </summary>
    public partial class VIDesktop : Window
    {
        public VIDesktop()
        {
            Controller.IsDesktop = true;
            InitializeComponent();
            // OpenNotebookFromOutside uses Controller._vmPalette, which Initialize creates, so
            // this call must come first.
            Initialize();
            Zennetro.Initialize.Startup.InitializationAfterDocumentOpend();
            VMUpdate.CheckIfUpdated();
            OpenNotebookFromOutside();
        }

        private static void OpenNotebookFromOutside()
        {
            string[] args = System.Environment.GetCommandLineArgs();

            if (args.Count() > 1)
            {
                Controller._vmPalette.OpenNotebook(args[1]);
            }
        }

        protected override void OnSourceInitialized(EventArgs e)
        {
            base.OnSourceInitialized(e);
            var source = PresentationSource.FromVisual(this) as HwndSource;
            // The hook is added here and not in the constructor because the HwndSource exists only
            // after the window handle has been created.
            source.AddHook(this.WndProcHook);
        }

        private IntPtr WndProcHook(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == global::App.Startup.NativeMethods.ActivateMessage)
            {
                RestoreAndBringToFront();

                // The file is read and deleted before opening, so a later activation without an
                // argument does not reopen the same path; a path that no longer exists is ignored.
                if (File.Exists(global::App.Startup.NativeMethods.MessageFilePath))
                {
                    var newFile = File.ReadAllText(global::App.Startup.NativeMethods.MessageFilePath);

                    File.Delete(global::App.Startup.NativeMethods.MessageFilePath);
                    if (File.Exists(newFile))
                    {
                        Controller._vmPalette.OpenNotebook(newFile);
                    }
                }
            }
            // Returning zero without setting handled lets WPF keep processing every message,
            // including this one.
            return IntPtr.Zero;
        }

        private void RestoreAndBringToFront()
        {
            if (this.WindowState == WindowState.Minimized)
            {
                this.WindowState = WindowState.Normal;
            }

            // Gambiarra
            var wasTopmost = Topmost;
            Topmost = true;
            Topmost = wasTopmost;
        }

        private void Initialize()
        {
            Controller.InitializeBson();
            Controller._dlgDesktop = this;
            Controller._dlgSlideContent = SlideContent;
            Controller._vmPalette = new VMPalette();
            DataContext = Controller._vmPalette;
        }

        private void DockPanel_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                DragMove();
            }
        }

        private void btnConfig_Click(object sender, RoutedEventArgs e)
        {
            Commands.cmdNdSettings();
        }

        private void btnAbout_Click(object sender, RoutedEventArgs e)
        {
            Commands.CmdSobre();
        }

        private void btnAddFile_Click(object sender, RoutedEventArgs e)
        {
            // Opens a fixed file name under the system location that Controller reports.
            var path = System.IO.Path.Combine(Controller.GetTelnotixSystemLocation, StringTable.GetText4());
            Controller._vmPalette.OpenNotebook(path);
        }

        private void btnSellTech_Click(object sender, RoutedEventArgs e)
        {
            Commands.cmdArsenalTechnology();
        }

        private void BorderForm_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            if (Controller._vmSlide != null)
            {
                // Pushes the slide area's new size into the slide view model before the zoom is
                // recomputed; skipped while no slide is loaded.
                Controller._vmSlide.dWidth = SlideContent.ActualWidth;
                Controller._vmSlide.dHeight = SlideContent.ActualHeight;
                Controller._vmSlide.Context.SetZoomBasedOnScreenSize();
            }
        }

        private void TelnotixDesktopView_Closing(object sender, CancelEventArgs e)
        {
            // Closing is cancelled when Controller.QuitProgram(true) returns false, keeping the
            // window open.
            e.Cancel = Controller.QuitProgram(true) == false;
        }
    }
}
