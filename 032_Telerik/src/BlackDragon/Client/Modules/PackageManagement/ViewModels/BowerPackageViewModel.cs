/*
 * Wraps one Bower package record for display, passing its fields through read-only and adding an
 * installed flag that the tab view model sets after loading. The flag raises a change notification
 * only when its value actually changes. Instances are built only through the static Create
 * factory, and the package name also serves as the identifier.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels
{
    using System.Collections.Generic;
    using BlackDragon.Common.Data;
    using Client.ComponentModel;
    using UI.ViewModels;

    public class BowerPackageViewModel : ViewModelBase, IIdentifiable
    {
        private readonly BowerPackageData package;

        private bool isInstalled;

        public BowerPackageData PackageData
        {
            get { return this.package; }
        }

        public string Name
        {
            get { return this.package.Name; }
        }

        /// <summary>
        /// Identifier is the package name alone, so two packages with the same name cannot be told
        /// apart by it.
        /// </summary>
        public string Identifier
        {
            get { return this.Name; }
        }

        public string Owner
        {
            get { return this.package.Owner; }
        }

        public int Stars
        {
            get { return this.package.Stars; }
        }

        public string Description
        {
            get { return this.package.Description; }
        }

        public string Website
        {
            get { return this.package.Website; }
        }

        public IEnumerable<string> Keywords
        {
            get { return this.package.Keywords; }
        }

        public bool IsInstalled
        {
            get { return this.isInstalled; }
            set
            {
                // The equality check means repeated installed-package scans that assign the same
                // value raise no further IsInstalled notifications.
                if (this.isInstalled != value)
                {
                    this.isInstalled = value;
                    this.RaisePropertyChanged("IsInstalled");
                }
            }
        }

        /// <summary>
        /// The constructor is private, so callers must use Create, which also fits being passed as
        /// a method group to Select.
        /// </summary>
        private BowerPackageViewModel(BowerPackageData package)
        {
            this.package = package;
        }

        public static BowerPackageViewModel Create(BowerPackageData package)
        {
            return new BowerPackageViewModel(package);
        }
    }
}
