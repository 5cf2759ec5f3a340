/*
 * Handles in-place editing of a note's title and text. A double-click on either one shows the
 * matching edit box through the VMNote's visibility properties and focuses it. Finishing an edit,
 * through the bound routed event or the Return key, hides both boxes, clears a blank description
 * and asks the note to redo its layout. When not in desktop mode, the palette browser is told to
 * keep focus for the length of the edit.
 */
using System;
using System.Windows;
using System.Windows.Controls;
using Zennetro.ViewModel;
using System.Windows.Input;
using Zennetro.Service;

namespace Zennetro.View
{
    /// <summary>
    /// Interação lógica para VINote.xam.
    /// </summary>
    public partial class VINote : UserControl
    {
        public VINote()
        {
            InitializeComponent();
        }
                
        private void Title_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            // Marking the double-click handled keeps it from reaching enclosing elements.
            e.Handled = true;    
            ShowTextBox(true);            
            // Puts the caret after the last character of TbText with nothing selected.
            TbText.SelectionStart = TbText.Text.Length;
            TbText.SelectionLength = 0;
        }        

        private void Text_MouseDoubleClick(object sender, MouseButtonEventArgs e)
        {
            e.Handled = true;
            ShowTextBox(false);//on Note
        }        

        void ShowTextBox(bool showTitle)
        {
            if (!Controller.IsDesktop)
                Controller._paletteBrowser.KeepFocus = true;

            VMNote vmNote = (VMNote)DataContext;

            if (showTitle)
                vmNote.ShowTitleBox = Visibility.Visible;
            else
                vmNote.ShowTextBox = Visibility.Visible;
                        
            // Going false before true makes the property change to true even when it was already
            // true.
            vmNote.IsFocused = false; vmNote.IsFocused = true;
        }

        private void TxtChanged(object sender, RoutedEventArgs e)
        {
            TxtChanged(sender);
        }

        private void TextBox_KeyDown(object sender, KeyEventArgs e)
        {
            if (e.Key == Key.Return)
            {
                TxtChanged(sender);                
            }
        }

        void TxtChanged(object txtSender)
        {
            if (DataContext is VMNote)
            {
                VMNote vmNote = (VMNote)DataContext;
                vmNote.ShowTextBox = Visibility.Collapsed;
                vmNote.ShowTitleBox = Visibility.Collapsed;
                // A description left empty or whitespace is stored as null rather than as blank text.
                if (txtSender != TbText && string.IsNullOrWhiteSpace((txtSender as TextBox).Text))
                {
                    vmNote.Text = null;
                }
                
                if(!Controller.IsDesktop)
                    Controller._paletteBrowser.KeepFocus = false;
                vmNote.AtualizeLayout();
            }
        }

        /// <summary>
        /// Feeds a synthetic right-button release, with the sender as source, into the input
        /// system, so the element reacts as if it had been right-clicked.
        /// </summary>
        void OpenObjectMenu(object sender, RoutedEventArgs mouseEvt)
        {
            var args = new MouseButtonEventArgs(Mouse.PrimaryDevice, Environment.TickCount, MouseButton.Right)
            {
                RoutedEvent = Mouse.MouseUpEvent,
                Source = sender,
            };
            
            InputManager.Current.ProcessInput( args);
        }
    }
}
