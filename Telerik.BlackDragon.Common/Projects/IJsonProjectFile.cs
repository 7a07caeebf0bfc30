namespace Telerik.BlackDragon.Common.Projects
{
    using System;
    using System.Collections.Generic;
    using Telerik.BlackDragon.Common.Validation;

    /// <summary>
    /// A project's properties in JSON files: ".abproject" holds the general values, ".debug.abproject" and the like
    /// the values of one build configuration. Changes stay in memory until Save.
    /// </summary>
    public interface IJsonProjectFile : IMetadataProvider
    {
        event EventHandler<JsonProjectPropertyChangedEventArgs> PropertyChanged;

        /// <summary>
        /// The full path of the ".abproject" file.
        /// </summary>
        string Path { get; }

        bool IsDirty { get; }

        IEnumerable<string> Configurations { get; }

        void SetProperty(string propertyName, string propertyValue, string configuration = null);

        /// <summary>
        /// Removes the general value and the values of every configuration.
        /// </summary>
        void RemoveProperty(string propertyName);

        /// <summary>
        /// Puts the value in place of a template placeholder, such as "$projectname$", in every value.
        /// </summary>
        void SetArgument(string placeholder, string value);

        /// <summary>
        /// Gives every property that the schema requires and the project lacks the schema's default.
        /// </summary>
        void EnsureRequiredProperties();

        /// <summary>
        /// The schema for the project's Framework and FrameworkVersion; null when there is none.
        /// </summary>
        ISchema ResolveCurrentSchema();

        /// <summary>
        /// A property value as the project metadata shows it: lists joined with ';', null for no value.
        /// </summary>
        string ConvertPropertyValueToString(object value);

        /// <summary>
        /// The full paths of the project's files that exist or will be written by Save.
        /// </summary>
        IEnumerable<string> GetProjectFilesFullName();

        void Save();
    }
}
