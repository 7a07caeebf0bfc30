// Stand-in for the data core (Telerik.Windows.Data): its internals are shared with the control parts, as the parts expect.
using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Telerik.Windows.Controls.Stub")]
[assembly: InternalsVisibleTo("Telerik.Windows.Controls.Data")]
[assembly: InternalsVisibleTo("Telerik.Windows.Controls.DataVisualization")]
[assembly: InternalsVisibleTo("Telerik.Windows.Controls.GridView")]
[assembly: System.Windows.Markup.XmlnsDefinition("http://schemas.telerik.com/2008/xaml/presentation", "Telerik.Windows.Data")]
