/*
 * Slide window that drops the object selection and ends edit mode on the slide's objects whenever
 * it loses activation. This is skipped while the mouse is over the drawing-style dialog, so that
 * dialog can be used without losing the selection. Closing records IsClosed for other code to
 * check.
 */
using Microsoft.Win32;
using System;
using System.Windows;
using System.Windows.Controls;
using Zennetro.Model;
using Zennetro.Service;
using Zennetro.ViewModel;
using DiagramDesigner;

namespace Zennetro.View
{
    /// <summary>
    /// Interação lógica para VISlide.xam.
    /// </summary>
    public partial class VISlide : Window
    {
        
        public VISlide()
        {
            InitializeComponent();
        }
        
        public bool IsClosed { get; private set; }

        void Window_Deactivated(object sender, EventArgs e)
        {
            if (Controller._dlgDrawingStyle != null)
                if (Controller._dlgDrawingStyle.IsMouseOver)
                    return;

            MoveThumb.ClearSelection(false);

            Controller._vmSlide?.TrunoffEditModeFromObjects();            
        }     

        void Window_Closing(object sender, System.ComponentModel.CancelEventArgs e)
        {
            IsClosed = true;
        }
    }
}
