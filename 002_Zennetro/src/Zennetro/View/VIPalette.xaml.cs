/*
 * Only loads the control's XAML layout; InitializeComponent in the constructor is the sole code in
 * this class part.
 */
using System.Windows;
using System.Windows.Controls;
using Zennetro.Service;
using Zennetro.ViewModel;

namespace Zennetro.View
{
    /// <summary>
    /// Interação lógica para VIPalette.xam.
    /// </summary>
    public partial class VIPalette : UserControl
    {


        public VIPalette()
        {
            InitializeComponent();
        }

        

    }
}
