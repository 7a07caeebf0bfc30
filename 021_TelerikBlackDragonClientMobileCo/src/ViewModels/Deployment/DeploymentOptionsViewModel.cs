/*
 * Offers the deployment helpers given to the constructor as selectable items. Each helper is
 * projected into a "View", its codesigning options control as a UserControl, and a "Title", its
 * device platform name. The collection view is built from these helpers and not from the source
 * passed in. A filter then hides every item whose projected View is null, so helpers without a
 * UserControl options view never appear.
 */
using Telerik.BlackDragon.Client.Mobile.Deployment;
using Telerik.BlackDragon.Client.UI.Data;
using Telerik.BlackDragon.Client.UI.ViewModels;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels.Deployment
{
    using System;
    using System.Collections.Generic;
    using System.ComponentModel;
    using System.Linq.Expressions;
    using System.Windows.Controls;

    using Telerik.BlackDragon.Client.Mobile.Deployment;
    using Telerik.BlackDragon.Client.UI.Data;
    using Telerik.BlackDragon.Client.UI.ViewModels;
    using Telerik.Windows.Data;

    public class DeploymentOptionsViewModel : ProjectingItemSelectionViewModel<Lazy<IDeploymentHelper, IDeploymentHelperMetadata>>
    {
        private readonly IEnumerable<Lazy<IDeploymentHelper, IDeploymentHelperMetadata>> codesigningHelpers;

        public DeploymentOptionsViewModel(IEnumerable<Lazy<IDeploymentHelper, IDeploymentHelperMetadata>> codesigningHelpers)
        {
            this.codesigningHelpers = codesigningHelpers;
        }
            
        protected override ICollectionView CreateCollectionView(System.Collections.IEnumerable source)
        {
            // The source argument is ignored in favour of the constructor's helpers; the cast
            // throws if the base returns another kind of view.
            var collectionView = (QueryableCollectionView)base.CreateCollectionView(codesigningHelpers);
            collectionView.FilterDescriptors.Add(
                new FilterDescriptor<object>
                {
                    FilteringExpression = d => GetViewFromProjection(d)
                });

            return collectionView;
        }

        /// <summary>
        /// Reads, when the filter runs, the member created by the "View" projection.
        /// </summary>
        private bool GetViewFromProjection(dynamic projectionObject)
        {
            return projectionObject.View != null;
        }

        protected override IEnumerable<SelectDescriptor<Lazy<IDeploymentHelper, IDeploymentHelperMetadata>>> GetProjections()
        {
            // The as cast yields null for a view that is not a UserControl, so the filter drops
            // that helper.
            yield return Project<UserControl>(d => d.Value.CodesigningOptionsView as UserControl).Named("View");
            yield return Project<string>(d => d.Metadata.DevicePlatform.ToString()).Named("Title");
        }
    }
}
