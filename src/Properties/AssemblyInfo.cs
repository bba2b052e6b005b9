using System.Windows;

// WPF looks for the default styles of LineChart and ChartLegend in Themes/Generic.xaml of this assembly.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
