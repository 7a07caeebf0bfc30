/*
 * The contract for extensions; InheritedExport makes MEF export every type that implements it.
 */
using System.ComponentModel.Composition;

namespace Telerik.BlackDragon.Client
{
    [InheritedExport]
    public interface IExtension
    {
        void Initialize();
    }
}
