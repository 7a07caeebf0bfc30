/*
 * Variables of one dependency as name-value string pairs, readable through the read-only Data view
 * and edited through SetValue and RemoveValue.
 */
namespace Telerik.BlackDragon.Common.Data.DependencyVariables
{
    using System.Collections.Generic;

    public interface IDependencyVariables
    {
        bool IsEmpty { get; }

        IReadOnlyDictionary<string, string> Data { get; }

        string GetValue(string variableName);

        /// <summary>
        /// Takes any object; turning it into a string is up to the implementation.
        /// </summary>
        void SetValue(string variableName, object variableValue);

        void SetValue(string variableName, string variableValue);

        void RemoveValue(string variableName);
    }
}
