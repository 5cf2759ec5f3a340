/*
 * Adds a bindable dependency property, SelectedItem_, that mirrors the TreeView's read-only
 * SelectedItem: the constructor hooks SelectedItemChanged, and each non-null selection is copied
 * into the property so bindings can observe it.
 */
using System.Windows;
using System.Windows.Controls;

namespace Arsenal.Core.Utils
{
    public class ExtendedTreeView : TreeView
    {
        public static readonly DependencyProperty SelectedItem_Property =
         DependencyProperty.Register(ba.bp.X(), typeof(object), typeof(ExtendedTreeView), new UIPropertyMetadata(null));


        public ExtendedTreeView()
        {
            this.SelectedItemChanged += new RoutedPropertyChangedEventHandler<object>(OnExtendedTreeViewSelectionChanged);
        }


        private void OnExtendedTreeViewSelectionChanged(object sender, RoutedPropertyChangedEventArgs<object> e)
        {
            // A null selection is not copied, so SelectedItem_ keeps the last selected item after
            // the selection is cleared.
            if (this.SelectedItem != null)
            {
                SetValue(SelectedItem_Property, this.SelectedItem);
            }
        }

        /// <summary>
        /// Setting this property does not change the tree's selection; only the tree-to-property
        /// direction is wired.
        /// </summary>
        public object SelectedItem_
        {
            get
            {
                return GetValue(SelectedItem_Property);
            }
            set
            {
                SetValue(SelectedItem_Property, value);
            }
        }

    }
}
