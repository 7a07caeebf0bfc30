/*
 * Creates one new file synchronization handler per call for a given project. The composition
 * service fills the handler's imports before the handler is returned, so callers get it ready to
 * use.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.WelmelinProject;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.CloudProjects.Services
{
    [Export()]
    public class FileSynchronizationHandlerFactory
    {
        [Import]
        public ICompositionService CompositionService { get; set; }

        public IFileSynchronizationHandler Create(WelmelinProjectNode project)
        {
            var handler = new ProjectFileSynchronizationHandler(project);
            // Imports are satisfied once, at creation. Later changes to the container do not reach
            // a handler that has already been built.
            AttributedModelServices.SatisfyImportsOnce(this.CompositionService, handler);
            return handler;
        }
    }
}
