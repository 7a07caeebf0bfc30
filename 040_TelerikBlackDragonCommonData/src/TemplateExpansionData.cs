/*
 * Describes a template expansion: the template identifier, framework and string arguments, plus,
 * for a project, the name of the project to create. The logged properties are marked with
 * LogFormat.
 */
namespace Telerik.BlackDragon.Common.Data
{
    using System.Collections.Generic;
    using Telerik.BlackDragon.Common.Data.Tracing;

    public abstract class TemplateExpansionDataBase
    {
        [LogFormat]
        public string TemplateIdentifier { get; set; }

        [LogFormat]
        public string Framework { get; set; }

        /// <summary>
        /// Null after the parameterless constructors; only the argument-taking
        /// ProjectTemplateExpansionData constructors set it.
        /// </summary>
        public IDictionary<string, string> Arguments { get; set; }

        protected TemplateExpansionDataBase()
        {
        }

        protected TemplateExpansionDataBase(string templateIdentifier, IDictionary<string, string> arguments)
        {
            this.TemplateIdentifier = templateIdentifier;
            this.Arguments = arguments;
        }
    }

    public class ProjectTemplateExpansionData : TemplateExpansionDataBase
    {
        [LogFormat]
        public string ProjectName { get; set; }

        public ProjectTemplateExpansionData()
        {
        }

        /// <summary>
        /// Supplies an empty argument dictionary, so Arguments is never null on this path.
        /// </summary>
        public ProjectTemplateExpansionData(string projectName, string templateIdentifier)
            : this(projectName, templateIdentifier, new Dictionary<string, string>())
        {
        }

        public ProjectTemplateExpansionData(string projectName, string templateIdentifier, IDictionary<string, string> arguments)
            : base(templateIdentifier, arguments)
        {
            this.ProjectName = projectName;
        }

        public override string ToString()
        {
            // Returns the template identifier, not the project name.
            return this.TemplateIdentifier;
        }
    }
}
