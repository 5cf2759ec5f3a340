/*
 * Update prompt: the update button starts the update page address through Process.Start and closes
 * the window, while cancel just closes it.
 */
using System.Windows;
using System.Diagnostics;
using System.Windows.Media.Animation;

namespace Zennetro.View
{
    /// <summary>
    /// Interação lógica para VIUpdate.xaml
    /// </summary>
    public partial class VIUpdate : Window
    {
        public VIUpdate()
        {
            InitializeComponent();
        }

        private void UpdateBntClick(object sender, RoutedEventArgs e)
        {
            Process.Start("https://updates.example/");

            this.Close();
        }

        private void CancelBntClick(object sender, RoutedEventArgs e)
        {
            this.Close();
        }
    }
}
