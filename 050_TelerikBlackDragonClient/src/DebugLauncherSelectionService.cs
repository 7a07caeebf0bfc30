/*
 * Gathers the debug launchers of every imported provider into one list, keeps one launcher
 * selected and raises DebugLaunchersChanged after each rebuild. Once imports are satisfied it
 * subscribes to every provider's change event, so a change in any provider rebuilds the whole
 * list. Each rebuild checks the selection before the event fires, so handlers already see the
 * refreshed current launcher.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Microsoft.VisualStudioTools.Project;
using Telerik.SelnoRex.DebugTarget;

namespace Telerik.BlackDragon.Client
{
  [Export(typeof(IDebugLauncherSelectionService))]
  public class DebugLauncherSelectionService : IDebugLauncherSelectionService, IPartImportsSatisfiedNotification
  {
    public event EventHandler DebugLaunchersChanged;

    /// <summary>
    /// The currently-selected launcher
    /// </summary>
    public IDebugLauncher CurrentDebugLauncher
    {
      get;
      set;
    }

    /// <summary>
    /// Returns all launchers that can be selected via this service
    /// </summary>
    public IEnumerable<IDebugLauncher> DebugLaunchers
    {
      get;
      private set;
    }

    [ImportMany]
    public IEnumerable<IDebugLauncherProvider> DebugLauncherProviders
    {
      get;
      set;
    }

    public void OnImportsSatisfied()
    {
      foreach (var provider in DebugLauncherProviders)
      {
        provider.DebugLaunchersChanged += OnDebugLaunchersChanged;
      }

      LoadLaunchers();
    }

    private void OnDebugLaunchersChanged(object sender, EventArgs e)
    {
      this.LoadLaunchers();
    }

    /// <summary>
    /// Picks the launcher whose command GUID, numeric command ID and label all match; if none
    /// matches, the current selection is left as it was.
    /// </summary>
    public void SetCurrentDebugTarget(Guid guidDebugTargetType, uint debugTargetTypeId, string bstrCurrentDebugTarget)
    {
      var debugTarget = this.DebugLaunchers.FirstOrDefault(c => c.CommandId.Guid == guidDebugTargetType && 
                                                                c.CommandId.ID == debugTargetTypeId && 
                                                                c.Label == bstrCurrentDebugTarget);
      if (debugTarget != null)
      {
        this.CurrentDebugLauncher = debugTarget;
      }
    }

    private void LoadLaunchers()
    {
      // ToArray snapshots the combined list, so later Contains and FirstOrDefault calls do not
      // enumerate the providers again.
      this.DebugLaunchers = this.DebugLauncherProviders.SelectMany(provider => provider.Launchers).ToArray();

      this.RefreshSelectedLauncher();
      this.RaiseDebugLaunchersChanged();
    }

    private void RefreshSelectedLauncher()
    {
      // The selection is kept only while it is still in the new list; otherwise the first launcher
      // flagged IsDefault is taken, or null if none is.
      if (this.CurrentDebugLauncher == null || !this.DebugLaunchers.Contains(this.CurrentDebugLauncher))
      {
        this.CurrentDebugLauncher = this.DebugLaunchers.FirstOrDefault(launcher => launcher.IsDefault);
      }
    }

    private void RaiseDebugLaunchersChanged()
    {
      // Copying the delegate to a local first means an unsubscribe between the null check and the
      // call cannot leave a null delegate to invoke.
      var debugLaunchersChanged = this.DebugLaunchersChanged;
      if (debugLaunchersChanged != null)
      {
        debugLaunchersChanged(this, EventArgs.Empty);
      }
    }
  }
}
