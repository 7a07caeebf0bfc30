/*
 * Fixed string keys naming command targets, of the kind used as ICommandMetadata.CommandTargetName
 * and as the name given to ICommandTargetRegister.
 */
namespace Telerik.BlackDragon.Client.CommandModel
{
    public static class CommandTargetNames
    {
        public const string Global = "Global";
        public const string ActiveView = "ActiveView";
        public const string CodeEditor = "CodeEditor";
        public const string ProjectNagivator = "ProjectNavigator";
        public const string SolutionSpace = "SolutionSpace";
        public const string HomeDashboard = "HomeDashboard";
    }
}
