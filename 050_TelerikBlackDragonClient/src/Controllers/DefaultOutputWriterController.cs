/*
 * Registers one output pane named and titled "AppBuilder" once MEF has supplied the output
 * service. The writer it gets back is exported so that other parts can write to that pane.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;

namespace Telerik.BlackDragon.Client.Controllers
{
    internal class DefaultOutputWriterController : IController, IPartImportsSatisfiedNotification
    {
        private IOutputWriter outputWriter;

        [Import]
        public IOutputService OutputService { get; set; }

        /// <summary>
        /// Null until OnImportsSatisfied runs, because that is the only place the field is set.
        /// </summary>
        [Export]
        public IOutputWriter OutputWriter
        {
            get { return this.outputWriter; }
        }

        public void OnImportsSatisfied()
        {
            OutputInfo defaultOtput = new OutputInfo
            {
                Name = "AppBuilder",
                Title = "AppBuilder"
            };

            // Needs OutputService, which is why this runs in OnImportsSatisfied and not in the
            // constructor.
            this.outputWriter = this.OutputService.AddOutput(defaultOtput);
        }
    }
}
