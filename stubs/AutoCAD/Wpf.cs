// Stand-in for AutoCAD's managed API (modal windows, palette sets, ribbon): the parts that name WPF types, kept apart from the rest, which runs without WPF.
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Controls;
using System.Windows.Input;
using System.Windows.Media;

namespace Autodesk.AutoCAD.ApplicationServices.Core
{
    public static partial class Application
    {
        public static bool? ShowModalWindow(System.Windows.Window formToShow) => formToShow.ShowDialog();
    }
}

namespace Autodesk.AutoCAD.Windows
{
    /// <summary>A dockable window holding named palettes; it keeps its contents and state.</summary>
    public class PaletteSet
    {
        readonly List<KeyValuePair<string, object>> palettes = new List<KeyValuePair<string, object>>();
        public PaletteSet(string name) { Name = name; }
        public PaletteSet(string name, Guid toolId) : this(name) { }
        public string Name { get; }
        public bool Visible { get; set; }
        public bool KeepFocus { get; set; }
        public void AddVisual(string name, Visual control) => palettes.Add(new KeyValuePair<string, object>(name, control));
        public void Add(string name, System.Windows.Forms.Control control) => palettes.Add(new KeyValuePair<string, object>(name, control));
    }
}

namespace Autodesk.Windows
{
    public enum RibbonItemSize { Standard = 0, Large = 1 }

    public class RibbonItemEventArgs : EventArgs
    {
        public RibbonItemEventArgs(RibbonItem item) { Item = item; }
        public RibbonItem Item { get; }
    }

    /// <summary>The ribbon exists from the start, with no tabs until some are added.</summary>
    public static class ComponentManager
    {
        public static RibbonControl Ribbon { get; } = new RibbonControl();
#pragma warning disable CS0067 // raised by the host as its ribbon items appear; here the ribbon is there from the start
        public static event EventHandler<RibbonItemEventArgs> ItemInitialized;
#pragma warning restore CS0067
    }

    public class RibbonControl
    {
        public ObservableCollection<RibbonTab> Tabs { get; } = new ObservableCollection<RibbonTab>();
    }

    public class RibbonTab
    {
        public string Id { get; set; }
        public string Title { get; set; }
        public string AutomationName { get; set; }
        public bool IsActive { get; set; }
        public ObservableCollection<RibbonPanel> Panels { get; } = new ObservableCollection<RibbonPanel>();
    }

    public class RibbonPanel
    {
        public RibbonPanelSource Source { get; set; }
    }

    public class RibbonItemCollection : ObservableCollection<RibbonItem> { }

    public class RibbonPanelSource
    {
        public string Title { get; set; }
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonItem
    {
        public string Text { get; set; }
        public bool ShowText { get; set; }
        public bool ShowImage { get; set; }
        public ImageSource Image { get; set; }
        public ImageSource LargeImage { get; set; }
        public RibbonItemSize Size { get; set; }
        public object ToolTip { get; set; }
        public Uri HelpSource { get; set; }
        public bool IsToolTipEnabled { get; set; } = true;
    }

    public class RibbonCommandItem : RibbonItem
    {
        public ICommand CommandHandler { get; set; }
        public object CommandParameter { get; set; }
    }

    public class RibbonButton : RibbonCommandItem
    {
        public Orientation Orientation { get; set; } = Orientation.Horizontal;
    }

    public class RibbonToggleButton : RibbonButton
    {
        public bool IsChecked { get; set; }
    }

    public class RibbonRowPanel : RibbonItem
    {
        public RibbonItemCollection Items { get; } = new RibbonItemCollection();
    }

    public class RibbonRowBreak : RibbonItem { }

    public class RibbonToolTip
    {
        public string Title { get; set; }
        public object Content { get; set; }
        public string Command { get; set; }
        public object ExpandedImage { get; set; }
    }
}
