/*
 * Borderless drawing-style window that forwards its key-up events and paste command to the slide
 * objects held by Controller, and clears ShowDlgStyle from its close button.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using Zennetro.Service;

namespace Zennetro.View
{
    /// <summary>
    /// Interaction logic for ViewDrawingStyle.xaml
    /// </summary>
    public partial class VIDrawingStyle : Window
    {
        public VIDrawingStyle()
        {
            InitializeComponent();
        }
        private void Brd_MouseDown(object sender, MouseButtonEventArgs e)
        {
            if (Mouse.LeftButton == MouseButtonState.Pressed)
            {
                this.DragMove();
            }
        }

        private void Window_KeyUp(object sender, KeyEventArgs e)
        {    
            // The null-conditional skips forwarding when no slide content dialog exists.
            Controller._dlgSlideContent?.DrawArea_KeyUp(sender, e);
        }

        private void CloseDrawStyle_Click(object sender, RoutedEventArgs e)
        {
            Close();
            // The flag is cleared only in this handler, after Close; closing the window by any
            // other route leaves it as it was.
            Controller._vmSlide.ShowDlgStyle = false;
        }
        private void CommandBinding_Executed(object sender, ExecutedRoutedEventArgs e)
        {
            Controller._vmSlide?.PasteCommand();
        }
    }
}
