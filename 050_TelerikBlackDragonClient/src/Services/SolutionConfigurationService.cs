/*
 * Activates a solution configuration by name through the DTE. The first configuration whose name
 * matches with EqualsOrdinalIgnoreCase is activated, so "release" matches "Release". If nothing
 * matches, the active configuration stays as it is.
 */
namespace Telerik.BlackDragon.Client.Services
{
    using System.ComponentModel.Composition;
    using System.Linq;
    using EnvDTE;

    [Export(typeof(ISolutionConfigurationService))]
    internal sealed class SolutionConfigurationService : ISolutionConfigurationService
    {
        [Import]
        public ISelnoRex SelnoRex { get; set; }

        public void ActivateConfiguration(string configuration)
        {
            var solutionConfiguration = this.SelnoRex.DTE.Solution.SolutionBuild.SolutionConfigurations.OfType<SolutionConfiguration>().Where(c => c.Name.EqualsOrdinalIgnoreCase(configuration)).FirstOrDefault();
            if (solutionConfiguration != null)
            {
                solutionConfiguration.Activate();
            }
        }
    }
}
