/*
 * Per-project store of variables grouped by dependency name, where each value is addressed by a
 * dependency name plus a variable name, and a whole group can be read, replaced, removed or moved
 * to a new name.
 */
namespace Telerik.BlackDragon.Common.Data.DependencyVariables
{
    public interface IDependencyProjectVariables
    {
        bool IsEmpty { get; }

        string GetValue(string dependencyName, string variableName);

        void SetValue(string dependencyName, string variableName, string variableValue);

        void RemoveValue(string dependencyName, string variableName);

        IDependencyVariables GetVariables(string dependencyName);

        void SetVariables(string dependencyName, IDependencyVariables variables);

        void RemoveVariables(string dependencyName);

        void RenameDependency(string oldName, string newName);
    }
}
