// Stand-in for the GongSolutions.Wpf.DragDrop package (not served here): the attached properties a
// view sets on an items control (IsDragSource, IsDropTarget, DropHandler), the drop-handler
// interfaces, and a default handler that moves the dragged item from its source collection into
// the target collection. Only the members the project uses exist; no adorners are drawn.
using System;
using System.Collections;
using System.Windows;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace GongSolutions.Wpf.DragDrop
{
    public interface IDragInfo
    {
        object SourceItem { get; }
        IEnumerable SourceCollection { get; }
    }

    public interface IDropInfo
    {
        object Data { get; set; }
        IDragInfo DragInfo { get; }
        object TargetItem { get; }
        IEnumerable TargetCollection { get; }
        int InsertIndex { get; }
        Type DropTargetAdorner { get; set; }
        DragDropEffects Effects { get; set; }
    }

    public interface IDropTarget
    {
        void DragOver(IDropInfo dropInfo);
        void Drop(IDropInfo dropInfo);
    }

    /// <summary>Marker types a handler picks in DragOver; the stand-in draws nothing for them.</summary>
    public static class DropTargetAdorners
    {
        public static Type Highlight => typeof(DropTargetHighlightAdorner);
        public static Type Insert => typeof(DropTargetInsertionAdorner);
    }
    public sealed class DropTargetHighlightAdorner { }
    public sealed class DropTargetInsertionAdorner { }

    public class DragInfo : IDragInfo
    {
        public object SourceItem { get; set; }
        public IEnumerable SourceCollection { get; set; }
    }

    public class DropInfo : IDropInfo
    {
        public object Data { get; set; }
        public IDragInfo DragInfo { get; set; }
        public object TargetItem { get; set; }
        public IEnumerable TargetCollection { get; set; }
        public int InsertIndex { get; set; }
        public Type DropTargetAdorner { get; set; }
        public DragDropEffects Effects { get; set; }
    }

    /// <summary>
    /// Accepts an item dragged from an IList into an IList (not onto itself) and moves it there.
    /// </summary>
    public class DefaultDropHandler : IDropTarget
    {
        public virtual void DragOver(IDropInfo dropInfo)
        {
            if (CanAcceptData(dropInfo))
            {
                dropInfo.Effects = DragDropEffects.Move;
                dropInfo.DropTargetAdorner = DropTargetAdorners.Insert;
            }
            else
                dropInfo.Effects = DragDropEffects.None;
        }

        public virtual void Drop(IDropInfo dropInfo)
        {
            if (!CanAcceptData(dropInfo))
                return;
            var target = (IList)dropInfo.TargetCollection;
            int index = Math.Min(Math.Max(dropInfo.InsertIndex, 0), target.Count);
            if (dropInfo.DragInfo?.SourceCollection is IList source && source.Contains(dropInfo.Data))
            {
                int oldIndex = source.IndexOf(dropInfo.Data);
                source.RemoveAt(oldIndex);
                if (source == target && oldIndex < index)
                    index--;
            }
            target.Insert(index, dropInfo.Data);
        }

        public static bool CanAcceptData(IDropInfo dropInfo)
        {
            return dropInfo?.Data != null && dropInfo.TargetCollection is IList list && !list.IsReadOnly
                && dropInfo.TargetItem != dropInfo.Data;
        }
    }

    /// <summary>The attached properties that turn an items control into a drag source or drop target.</summary>
    public static class DragDrop
    {
        public static IDropTarget DefaultDropHandler { get; } = new DefaultDropHandler();

        const string DataFormat = "GongSolutions.Wpf.DragDrop";
        static DragInfo _dragInfo;
        static FrameworkElement _dragContainer;
        static Point _dragStart;

        public static readonly DependencyProperty IsDragSourceProperty = DependencyProperty.RegisterAttached(
            "IsDragSource", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, IsDragSourceChanged));
        public static bool GetIsDragSource(UIElement target) => (bool)target.GetValue(IsDragSourceProperty);
        public static void SetIsDragSource(UIElement target, bool value) => target.SetValue(IsDragSourceProperty, value);

        public static readonly DependencyProperty IsDropTargetProperty = DependencyProperty.RegisterAttached(
            "IsDropTarget", typeof(bool), typeof(DragDrop), new UIPropertyMetadata(false, IsDropTargetChanged));
        public static bool GetIsDropTarget(UIElement target) => (bool)target.GetValue(IsDropTargetProperty);
        public static void SetIsDropTarget(UIElement target, bool value) => target.SetValue(IsDropTargetProperty, value);

        public static readonly DependencyProperty DropHandlerProperty = DependencyProperty.RegisterAttached(
            "DropHandler", typeof(IDropTarget), typeof(DragDrop));
        public static IDropTarget GetDropHandler(UIElement target) => (IDropTarget)target.GetValue(DropHandlerProperty);
        public static void SetDropHandler(UIElement target, IDropTarget value) => target.SetValue(DropHandlerProperty, value);

        static void IsDragSourceChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.PreviewMouseLeftButtonDown -= DragSource_MouseDown;
            element.PreviewMouseMove -= DragSource_MouseMove;
            if ((bool)e.NewValue)
            {
                element.PreviewMouseLeftButtonDown += DragSource_MouseDown;
                element.PreviewMouseMove += DragSource_MouseMove;
            }
        }

        static void IsDropTargetChanged(DependencyObject d, DependencyPropertyChangedEventArgs e)
        {
            var element = (UIElement)d;
            element.AllowDrop = (bool)e.NewValue;
            element.PreviewDragOver -= DropTarget_DragOver;
            element.PreviewDrop -= DropTarget_Drop;
            if ((bool)e.NewValue)
            {
                element.PreviewDragOver += DropTarget_DragOver;
                element.PreviewDrop += DropTarget_Drop;
            }
        }

        static void DragSource_MouseDown(object sender, MouseButtonEventArgs e)
        {
            _dragInfo = null;
            var container = FindContainer(e.OriginalSource as DependencyObject, out var owner);
            if (container == null)
                return;
            _dragStart = e.GetPosition((IInputElement)sender);
            _dragContainer = container;
            _dragInfo = new DragInfo { SourceItem = owner.ItemContainerGenerator.ItemFromContainer(container), SourceCollection = owner.ItemsSource };
        }

        static void DragSource_MouseMove(object sender, MouseEventArgs e)
        {
            if (_dragInfo == null || e.LeftButton != MouseButtonState.Pressed)
                return;
            var delta = e.GetPosition((IInputElement)sender) - _dragStart;
            if (Math.Abs(delta.X) < SystemParameters.MinimumHorizontalDragDistance && Math.Abs(delta.Y) < SystemParameters.MinimumVerticalDragDistance)
                return;
            var data = new DataObject(DataFormat, _dragInfo.SourceItem);
            System.Windows.DragDrop.DoDragDrop((DependencyObject)sender, data, DragDropEffects.Move);
            _dragInfo = null;
        }

        static void DropTarget_DragOver(object sender, DragEventArgs e)
        {
            var dropInfo = CreateDropInfo(sender, e);
            (GetDropHandler((UIElement)sender) ?? DefaultDropHandler).DragOver(dropInfo);
            e.Effects = dropInfo.Effects;
            e.Handled = true;
        }

        static void DropTarget_Drop(object sender, DragEventArgs e)
        {
            var dropInfo = CreateDropInfo(sender, e);
            (GetDropHandler((UIElement)sender) ?? DefaultDropHandler).Drop(dropInfo);
            e.Handled = true;
        }

        /// <summary>
        /// Over the upper or lower quarter of an item the drop goes before or after it; over its
        /// middle it goes at the end of the item's own children; over empty space, at the end.
        /// </summary>
        static DropInfo CreateDropInfo(object sender, DragEventArgs e)
        {
            var info = new DropInfo { Data = e.Data.GetData(DataFormat), DragInfo = _dragInfo };
            var container = FindContainer(e.OriginalSource as DependencyObject, out var owner);
            if (container == null)
            {
                info.TargetCollection = (sender as ItemsControl)?.ItemsSource;
                info.InsertIndex = (info.TargetCollection as IList)?.Count ?? 0;
                return info;
            }
            info.TargetItem = owner.ItemContainerGenerator.ItemFromContainer(container);
            // An item cannot be dropped onto itself or into its own sub-items.
            if (_dragContainer != null && (container == _dragContainer || container.IsDescendantOf(_dragContainer)))
                return info;
            double y = e.GetPosition(container).Y, h = Math.Max(ItemHeight(container), 1);
            if (y > h / 4 && y < h * 3 / 4 && container is ItemsControl inner && inner.ItemsSource is IList children)
            {
                info.TargetCollection = children;
                info.InsertIndex = children.Count;
            }
            else
            {
                info.TargetCollection = owner.ItemsSource;
                int index = (owner.ItemsSource as IList)?.IndexOf(info.TargetItem) ?? 0;
                info.InsertIndex = y >= h / 2 ? index + 1 : index;
            }
            return info;
        }

        // The header row of a tree item; other containers use their full height.
        static double ItemHeight(FrameworkElement container)
        {
            if (container is TreeViewItem item && item.IsExpanded && item.Items.Count > 0
                && item.ItemContainerGenerator.ContainerFromIndex(0) is FrameworkElement first)
                return first.TranslatePoint(new Point(), item).Y;
            return container.ActualHeight;
        }

        // The innermost item container around the element, with the items control that owns it.
        static FrameworkElement FindContainer(DependencyObject element, out ItemsControl owner)
        {
            owner = null;
            while (element != null)
            {
                if (element is FrameworkElement fe && (owner = ItemsControl.ItemsControlFromItemContainer(fe)) != null
                    && owner.ItemContainerGenerator.ItemFromContainer(fe) != DependencyProperty.UnsetValue)
                    return fe;
                element = element is Visual || element is System.Windows.Media.Media3D.Visual3D
                    ? VisualTreeHelper.GetParent(element) : LogicalTreeHelper.GetParent(element);
            }
            owner = null;
            return null;
        }
    }
}
