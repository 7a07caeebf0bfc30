/*
 * A plain data holder for a recent project's name, its path and its Visual Studio UI data source.
 */
using Microsoft.VisualStudio.Shell.Interop;



namespace Telerik.BlackDragon.Client.Services
{
 public class RecentProject
 {
  #region Public Properties

  public string Name { get; set; }

  public string Path { get; set; }

  public IVsUIDataSource Source { get; set; }

  #endregion
 }
}
