/*
 * Shared base for the close commands. Each subclass chooses which views to close and defines its
 * own CanExecute, and execution hands that set of views to the view service's TryCloseViews.
 */
namespace Telerik.BlackDragon.Client.Documents.Commands
{
    using System.Collections.Generic;

    using Telerik.BlackDragon.Client.CommandModel;
    using Telerik.BlackDragon.Client.Services;
    using Telerik.BlackDragon.Common;

    public abstract class CloseViewsCommandBase : ParameterlessCommandBase
    {
        private readonly IViewService viewService;

        protected abstract IEnumerable<IView> GetViewsToClose();

        protected IViewService ViewService
        {
            get { return this.viewService; }
        }

        protected CloseViewsCommandBase(IViewService viewService)
        {
            Argument.MustNotBeNull(viewService, "viewService");
            this.viewService = viewService;

            // Every view opened or closed re-raises CanExecuteChanged, so each subclass's
            // CanExecute is queried again. These subscriptions are never removed here.
            this.viewService.ViewOpened += this.OnViewOpened;
            this.viewService.ViewClosed += this.OnViewClosed;
        }

        protected override void ExecuteCore()
        {
            var views = this.GetViewsToClose();
            this.CloseViews(views);
        }

        protected virtual void OnViewOpened(object sender, ViewChangedEventArgs e)
        {
            this.RaiseCanExecuteChanged();
        }

        private void OnViewClosed(object sender, ViewEventArgs e)
        {
            this.RaiseCanExecuteChanged();
        }

        private void CloseViews(IEnumerable<IView> views)
        {
            this.viewService.TryCloseViews(views);
        }
    }
}
