using System.Runtime.CompilerServices;
using System.Windows;

[assembly: InternalsVisibleTo("Telerik.BlackDragon.Tests")]
[assembly: ThemeInfo(ResourceDictionaryLocation.None, ResourceDictionaryLocation.SourceAssembly)]
