/*
 * Declares a contract for getting, setting and removing named project properties, optionally for a
 * given build configuration, with a change event whose notifications can be suspended and resumed.
 */
using System;
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Project
{
    public interface IProjectMetadata
    {
        event EventHandler<MetadataPropertyChangedEventArgs> PropertyChanged;

        IEnumerable<string> Configurations { get; }

        string GetProperty(string propertyName, string buildConfiguration = null);

        void SetProperty(string propertyName, string propertyValue, string buildConfiguration = null);

        void RemoveProperty(string propertyName);

        void SuspendNotifications();

        void ResumeNotifications();
    }
}
