/*
 * Exposes a JSON project file as project metadata. Configurations, GetProperty, SetProperty and
 * RemoveProperty pass straight to the wrapped file. The constructor subscribes to the file's
 * change event. Each change has its old and new values converted to strings by the file itself,
 * then is raised again through the base class along with the property name and configuration.
 */
using System.Collections.Generic;
using Telerik.BlackDragon.Common.Projects;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
  public class WelmelinJsonProjectMetadata : WelmelinProjectMetadata
  {
    private readonly IJsonProjectFile jsonProjectFile;

    public override IEnumerable<string> Configurations => this.jsonProjectFile.Configurations;
    public override ProjectFileType ProjectFileType => ProjectFileType.Json;

    public WelmelinJsonProjectMetadata(IJsonProjectFile jsonProjectFile)
    {
      this.jsonProjectFile = jsonProjectFile;
      this.jsonProjectFile.PropertyChanged += this.OnPropertyChanged;
    }

    public override string GetProperty(string propertyName, string buildConfiguration = null)
    {
      return this.jsonProjectFile.GetProperty(propertyName, buildConfiguration);
    }

    public override void SetProperty(string propertyName, string propertyValue, string buildConfiguration = null)
    {
      this.jsonProjectFile.SetProperty(propertyName, propertyValue, buildConfiguration);
    }

    public override void RemoveProperty(string propertyName)
    {
      this.jsonProjectFile.RemoveProperty(propertyName);
    }

    private void OnPropertyChanged(object sender, JsonProjectPropertyChangedEventArgs eventArgs)
    {
      var oldValue = this.jsonProjectFile.ConvertPropertyValueToString(eventArgs.OldValue);
      var newValue = this.jsonProjectFile.ConvertPropertyValueToString(eventArgs.NewValue);

      this.RaisePropertyChanged(eventArgs.PropertyName, oldValue, newValue, eventArgs.Configuration);
    }
  }
}
