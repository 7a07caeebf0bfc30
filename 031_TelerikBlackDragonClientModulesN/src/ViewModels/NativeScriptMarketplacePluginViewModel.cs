/*
 * Wraps a marketplace plugin's version list for display by resolving one version entry in the
 * constructor and reading the name, description, link and variables from it. Version returns the
 * requested string as given, so it can differ from the entry that supplies the details when the
 * request has no exact match.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels;
using Telerik.BlackDragon.Client.Modules.PackageManagement.ViewModels;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Client.Modules.NativeScript.ViewModels
{
    public class NativeScriptMarketplacePluginViewModel : IDependencyViewModel
    {
        private readonly MarketplacePluginVersionsDataBase data;
        private readonly string version;
        private readonly string identifier;
        private readonly IMarketplacePluginData versionData;

        public string Version
        {
            get
            {
                return this.version;
            }
        }

        /// <summary>
        /// False when the data passed in was null, which leaves Identifier, Name, Variables and the
        /// other details null.
        /// </summary>
        public bool IsValid => this.data != null;

        public bool HasUpdate { get; private set; }

        public string Name => this.versionData == null ? this.identifier : this.versionData.Name;

        public string Identifier => this.identifier;

        public string Description => this.versionData?.Description;

        public string Url => this.versionData?.Url;

        /// <summary>
        /// False both when Variables is null, as with null data, and when it is empty.
        /// </summary>
        public bool HasVariables => this.Variables?.Any() == true;

        public IEnumerable<VariableViewModel> Variables { get; set; }

        public NativeScriptMarketplacePluginViewModel(MarketplacePluginVersionsDataBase data, string version, bool hasUpdate)
        {
            this.data = data;
            this.version = version;
            this.HasUpdate = hasUpdate;

            if (this.data != null)
            {
                this.identifier = this.data.Identifier;
                // Resolution order is the exact requested version, then the data's DefaultVersion,
                // then the first listed entry. For example, requesting "9.9" when it is absent and
                // the default is "1.2" picks the "1.2" entry.
                this.versionData = this.data.Versions.FirstOrDefault(versioned => string.Equals(version, versioned.Version));
                if (this.versionData == null)
                {
                    this.versionData = this.data.Versions.FirstOrDefault(versioned => string.Equals(versioned.Version, this.data.DefaultVersion));
                    if (this.versionData == null)
                    {
                        this.versionData = this.data.Versions.FirstOrDefault();
                    }
                }

                // Materialized into an array so each variable view model is created once. When no
                // entry resolves, such as with an empty version list, this yields an empty
                // sequence rather than null.
                this.Variables = this.versionData != null ? this.versionData.Variables.Select(variableName => new VariableViewModel(variableName)).ToArray() : Enumerable.Empty<VariableViewModel>();
            }
        }
    }
}
