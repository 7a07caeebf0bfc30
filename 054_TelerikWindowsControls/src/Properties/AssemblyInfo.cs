using System.Runtime.CompilerServices;

[assembly: InternalsVisibleTo("Telerik.BlackDragon.Tests")]
