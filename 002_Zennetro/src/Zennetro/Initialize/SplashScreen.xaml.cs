/*
 * Splash window that binds to itself so its markup can show the assembly version and the platform
 * label. When it is created with the close button enabled, the user can drag it and close it.
 * Otherwise the button is collapsed and dragging is off.
 */
using System;
using System.Reflection;
using System.Windows;
using System.Windows.Input;
using SettingsLocal = Zennetro.Service.Controller;

namespace Zennetro.Initialize
{
    public partial class SplashScreen : Window
    {
        bool ShowCloseButton;
        public SplashScreen(bool showCloseButton )
        {
            InitializeComponent();
            // Binding to itself lets the XAML read Version and Platform directly.
            DataContext = this;
            ShowCloseButton = showCloseButton;
            if(!showCloseButton)
                this.bnClose.Visibility = Visibility.Collapsed;

        }
        public string Version
        {
            get
            {
                return Assembly.GetExecutingAssembly().GetName().Version.ToString();
            }
        }
        public string Platform
        {
            get
            {
                if (!SettingsLocal.IsDesktop)
                    return "web";
                return "desktop";
            }
        }
        private void UserControl_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if(ShowCloseButton==true)
                if (Mouse.LeftButton == MouseButtonState.Pressed)
                    DragMove();
        }
        private void bnClose_Click(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
