/*
 * Borderless dialog that asks which note type to create and returns the choice through dlgResponse
 * with DialogResult true; any key press closes it, and Escape closes it with DialogResult false.
 */
using Zennetro.Model;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;

namespace Zennetro.View
{
    /// <summary>
    /// Interaction logic for ViewCreatNewNotebook.xaml
    /// </summary>
    public partial class VICreatNewNotebook : Window
    {
        /// <summary>
        /// Keeps enNoteType's default value unless one of the two buttons is clicked.
        /// </summary>
        private enNoteType _dlgResponse;
        public VICreatNewNotebook()
        {
            InitializeComponent();
            this.PreviewKeyDown += Window_PreviewKeyDown;
        }
        /// <summary>
        /// Wired in XAML to the grid's MouseDown; drags the borderless window.
        /// </summary>
        private void Grid_MouseDown(object sender, MouseButtonEventArgs e)
        {    
            // DragMove throws unless the left button is down, which is why it is checked first.
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }
        public enNoteType dlgResponse
        {
            get
            {
                return _dlgResponse;
            }
            set
            {
                _dlgResponse = value;
            }
        }
        //####################################################################
        private void BtAnonymous_Click(object sender, RoutedEventArgs e)
        {
            this.dlgResponse = enNoteType.Anonymous;
            this.DialogResult = true;
            this.Close();
        }

        private void BtShowMe_Click(object sender, RoutedEventArgs e)
        {
            this.dlgResponse = enNoteType.User;
            this.DialogResult = true;
            this.Close();
        }

        /// <summary>
        /// Every key press closes the window; only Escape sets DialogResult to false before
        /// closing, so other keys close it without setting a result.
        /// </summary>
        private void Window_PreviewKeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Escape)
            {
                DialogResult = false;
            }

            this.Close();
        }
    }
}
