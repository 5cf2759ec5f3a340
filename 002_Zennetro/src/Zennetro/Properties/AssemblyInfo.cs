using System.Windows;

// The DiagramDesigner chrome controls (ResizeRotateChrome, SizeChrome) take their default styles
// from this assembly's Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
