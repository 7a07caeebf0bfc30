/*
 * Contract for a type that can synchronize its indicators on request.
 */
namespace Telerik.Windows.Controls.Sparklines
{
    internal interface IIndicatorContainer
    {
        void SynchronizeIndicators();
    }
}
