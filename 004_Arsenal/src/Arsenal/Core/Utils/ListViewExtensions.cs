/*
 * Keeps a ListView's selection and a bound IList in step both ways through the attached
 * SelectedValues property. Each time that property changes, the callback unhooks the binder stored
 * in a private attached property, builds a new SelectedItemsBinder whose constructor copies the
 * list into SelectedItems, and only then calls Bind to subscribe to SelectionChanged and, if the
 * list raises it, CollectionChanged. Each handler checks Contains before adding, so a change
 * echoed back from the other side adds no duplicates.
 */
using System.Collections;
using System.Collections.Specialized;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Controls.Primitives;

namespace Arsenal.Core.Utils
{
    public class ListViewExtensions
    {
        /// <summary>
        /// Holds the binder for each ListView so the next change to SelectedValues can unhook the
        /// previous binder's event handlers.
        /// </summary>
        private static readonly DependencyProperty selectedItemsBinderProperty =
                    DependencyProperty.RegisterAttached(ba.bp.x(), typeof(SelectedItemsBinder), typeof(ListViewExtensions));

        private static SelectedItemsBinder GetSelectedItemsBinder(DependencyObject dependencyObject)
        {
            return (SelectedItemsBinder)dependencyObject.GetValue(selectedItemsBinderProperty);
        }

        private static void SetSelectedItemsBinder(DependencyObject dependencyObject, SelectedItemsBinder value)
        {
            dependencyObject.SetValue(selectedItemsBinderProperty, value);
        }


        public static readonly DependencyProperty SelectedValuesProperty =
                    DependencyProperty.RegisterAttached(
                    ba.bp.Y(),
                    typeof(IList),
                    typeof(ListViewExtensions),
                    new FrameworkPropertyMetadata(
                        null,
                        new PropertyChangedCallback(
                            (dependencyObject, e) =>
                            {
                                var oldBinder = GetSelectedItemsBinder(dependencyObject);
                                if (oldBinder != null)
                                    oldBinder.UnBind();

                                // The constructor fills the selection before Bind subscribes, so
                                // that initial copy does not flow back into the list. A target
                                // that is not a ListView makes the cast throw.
                                SetSelectedItemsBinder(
                                    dependencyObject,
                                    new SelectedItemsBinder((ListView)dependencyObject, (IList)e.NewValue));

                                GetSelectedItemsBinder(dependencyObject).Bind();
                            }
                        )
                    )
                );


        public static void SetSelectedValues(Selector elementName, IEnumerable value)
        {
            elementName.SetValue(SelectedValuesProperty, value);
        }

        public static IEnumerable GetSelectedValues(Selector elementName)
        {
            return (IEnumerable)elementName.GetValue(SelectedValuesProperty);
        }
    }

    public class SelectedItemsBinder
    {
        private ListView _listView;
        private IList _collection;

        public SelectedItemsBinder(ListView listView, IList collection)
        {
            _listView = listView;
            _collection = collection;

            // The previous binder was unhooked beforehand, so this Clear does not remove items
            // from the old list; a null list leaves the selection empty.
            _listView.SelectedItems.Clear();

            if (_collection != null)
            {
                foreach (var item in _collection)
                {
                    _listView.SelectedItems.Add(item);
                }
            }
        }

        public void Bind()
        {
            _listView.SelectionChanged += OnListViewSelectionChanged;

            // Lists that do not raise change notifications are synced only from the view to the
            // list.
            if (_collection is INotifyCollectionChanged)
            {
                var c = (INotifyCollectionChanged)_collection;
                c.CollectionChanged += OnCollectionChanged;
            }
        }

        public void UnBind()
        {
            if (_listView != null)
                _listView.SelectionChanged -= OnListViewSelectionChanged;

            if (_collection != null && _collection is INotifyCollectionChanged)
            {
                var c = (INotifyCollectionChanged)_collection;
                c.CollectionChanged -= OnCollectionChanged;
            }
        }

        /// <summary>
        /// Mirrors list changes into the selection: a Reset clears it, added items are selected
        /// unless already present, and removed items are deselected.
        /// </summary>
        private void OnCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
        {
            // A reset (e.g. Clear) carries no old items.
            if (e.Action == NotifyCollectionChangedAction.Reset)
                _listView.SelectedItems.Clear();

            foreach (var item in e.NewItems ?? new object[] { })
            {
                if (!_listView.SelectedItems.Contains(item))
                    _listView.SelectedItems.Add(item);
            }

            foreach (var item in e.OldItems ?? new object[] { })
            {
                _listView.SelectedItems.Remove(item);
            }
        }

        private void OnListViewSelectionChanged(object sender, SelectionChangedEventArgs e)
        {
            // SelectionChanged is a routed event that bubbles, so selection changes from child
            // controls that are not ListViews are ignored; with no list there is nothing to
            // update.
            if (e.OriginalSource is ListView && _collection != null)
            {
                foreach (var item in e.AddedItems ?? new object[] { })
                {
                    if (!_collection.Contains(item))
                        _collection.Add(item);
                }

                foreach (var item in e.RemovedItems ?? new object[] { })
                {
                    _collection.Remove(item);
                }
            }
        }
    }
}
