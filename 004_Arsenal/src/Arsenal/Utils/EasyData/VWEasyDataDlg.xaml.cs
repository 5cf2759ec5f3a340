/*
 * Hosts easy data rows in a titled window bound to itself, exposing its list box lbData as
 * ListData for callers to fill.
 */
using System.Windows;
using System.Windows.Controls;

namespace Arsenal.Utils.EasyData
{
    public partial class VWEasyDataDlg : Window
    {
        public VWEasyDataDlg(string dlgTitle = "Dialog", double width = 300)
        {
            InitializeComponent();
            Title = dlgTitle;
            this.Width = width;
            DataContext = this;
        }


        public ListBox ListData => lbData;


    }
}
