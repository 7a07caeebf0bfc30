using System;
using System.Windows.Markup;
using Telerik.BlackDragon.Common.ServiceLocation;

namespace Telerik.BlackDragon.Client.UI.Markup
{
    /// <summary>
    /// Gives XAML the part that the container exports under a contract type:
    /// {markup:Import {x:Type vm:SimulatorDialogViewModel}}.
    /// </summary>
    [MarkupExtensionReturnType(typeof(object))]
    public class ImportExtension : MarkupExtension
    {
        public ImportExtension()
        {
        }

        public ImportExtension(Type contractType)
        {
            this.ContractType = contractType;
        }

        [ConstructorArgument("contractType")]
        public Type ContractType { get; set; }

        /// <summary>
        /// The contract name; empty for the contract type's own name.
        /// </summary>
        public string ContractName { get; set; }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return ServiceLocator.Current.GetInstance(this.ContractType, this.ContractName);
        }
    }
}
