namespace Telerik.BlackDragon.Common.Validation
{
    using System.Collections.Generic;

    /// <summary>
    /// A schema that project files are checked against, found by its Id.
    /// </summary>
    public interface ISchema
    {
        string Id { get; }

        IEnumerable<string> PropertyNames { get; }

        bool HasProperty(string propertyName);
    }
}
