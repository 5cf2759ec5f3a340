/*
 * Settings dialog that can be dragged by its top bar; OK and Cancel set DialogResult to true or
 * false, then close it.
 */
using System.Windows;
using System.Windows.Input;

namespace Zennetro.View
{
    /// <summary>
    /// Interação lógica para VISettings.xaml.
    /// </summary>
    public partial class VISettings : Window
    {        

        public VISettings()
        {
            InitializeComponent();
        }

        void TopBar_MouseDown(object sender, MouseButtonEventArgs e)
        {
            // DragMove throws unless the left button is down, so presses of other buttons are
            // ignored.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
                DragMove();
        }

        private void OK(object sender, RoutedEventArgs e)
        {
            DialogResult = true;
            Close();
        }

        private void Cancelar(object sender, RoutedEventArgs e)
        {
            DialogResult = false;
            Close();
        }
    }
}
