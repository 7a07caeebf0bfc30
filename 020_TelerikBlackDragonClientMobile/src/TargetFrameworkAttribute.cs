/*
 * MEF metadata attribute that marks a class with the single project framework it targets, exposed
 * through ITargetFrameworkMetadata.
 */
namespace Telerik.BlackDragon.Client.Mobile
{
    using System;
    using System.ComponentModel.Composition;
    using Project;

    [MetadataAttribute]
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
    public class TargetFrameworkAttribute : Attribute, ITargetFrameworkMetadata
    {
        private readonly ProjectFramework targetFramework;

        public TargetFrameworkAttribute(ProjectFramework targetFramework)
        {
            this.targetFramework = targetFramework;
        }

        /// <summary>
        /// Appears in the export metadata under this property name.
        /// </summary>
        public ProjectFramework TargetFramework
        {
            get { return this.targetFramework; }
        }
    }
}
