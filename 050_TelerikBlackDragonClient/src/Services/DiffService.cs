/*
 * Exports an IDiffService, tagged with metadata that filters by targeted Visual Studio version,
 * which reports CanDiff as false and whose diff and close methods do nothing.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Services
{
  [Export(typeof(IDiffService))]
  [PartMetadata("VisualStudioTargetVersion", Filtering.VisualStudioVersions.Visual_Studio_2015_and_above)]
  public class DiffService : IDiffService
  {   
     
    public bool CanDiff
    {
      get { return false; }
    }

    public void DiffFiles(string leftFilePath, string rightFilePath, string leftLabel, string rightLabel)
    {
    }

    public void CloseAllActiveDiffViews()
    {
    }
  }
}
