using System.Windows;

// The default styles of the dialogs (Dialog, OkCancelDialog) are in Themes/Generic.xaml.
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
