/*
 * Finds a documentation address from a page key or, failing that, from the inherited Path value,
 * and opens it through the shell when a trigger fires this action. The links service comes from
 * the service locator on first use, and all instances share it.
 */
using System;
using System.Diagnostics;
using System.Windows;
using Microsoft.Expression.Interactivity.Core;
using Telerik.BlackDragon.Client.Documentation;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.UI.Actions
{
    public class LaunchDocumentationUriAction : LaunchUriOrFileAction
    {
        public static readonly DependencyProperty PageKeyProperty =
          DependencyProperty.Register("PageKey", typeof(string), typeof(LaunchUriOrFileAction));

        public string PageKey
        {
            get { return (string)GetValue(PageKeyProperty); }
            set { SetValue(PageKeyProperty, value); }
        }

        /// <summary>
        /// Lazy, so the service locator is queried only when the first action runs and not when the
        /// type loads; that single instance is then reused.
        /// </summary>
        private static readonly Lazy<IDocumentationLinksService> documentationLinksService
            = new Lazy<IDocumentationLinksService>(() => ServiceLocator.Current.GetInstance<IDocumentationLinksService>());

        protected override void Invoke(object parameter)
        {
            if (this.AssociatedObject != null)
            {
                string documentationLink = null;

                if (!string.IsNullOrEmpty(this.PageKey))
                {

                    documentationLink
                        = documentationLinksService.Value.GetLinkForPage(this.PageKey);
                }
                else if (!string.IsNullOrEmpty(this.Path))
                {
                    documentationLink = documentationLinksService.Value.GetLink(this.Path);
                }

                // A null or empty link from the service means nothing is opened and no error is
                // raised.
                if (!string.IsNullOrEmpty(documentationLink))
                {
                    Process.Start(documentationLink);
                }
            }
        }
    }
}
