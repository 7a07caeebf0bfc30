/*
 * Asynchronously creates a designer attached to the given code editor.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.UI.Editor;

namespace Telerik.BlackDragon.Client.Services
{
    public interface IDesignerFactory
    {
        Task<IDesigner> CreateDesigner(ICodeEditor codeEditor);
    }
}
