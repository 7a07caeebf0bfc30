/*
 * Shell contract whose setup, run and asynchronous startup-info prompt methods each receive the
 * MEF composition container.
 */
using System.ComponentModel.Composition.Hosting;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.Simulator.Bootstrapping
{
    public interface ISimulatorShell
    {
        void Initialize(CompositionContainer container);
        void Run(CompositionContainer container);
        Task<bool> PromptForStartupInfoAsync(CompositionContainer container);
    }
}
