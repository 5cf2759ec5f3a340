using System.Windows.Controls;

namespace Zennetro.View
{
    /// <summary>
    /// Interaction logic for VINotebook.xaml: the commands and the note tree of one notebook.
    /// </summary>
    public partial class VINotebook : UserControl
    {
        /// <summary>
        /// The note tree shown last; VMNotebook gives it the focus back after a selection.
        /// </summary>
        public static TreeView _currentTreeView;

        public VINotebook()
        {
            InitializeComponent();
            _currentTreeView = NotesTree;
        }
    }
}
