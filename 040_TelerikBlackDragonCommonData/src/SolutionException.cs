using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.Serialization;

namespace Telerik.BlackDragon.Common.Data
{
    /// <summary>
    /// Describes a problem with the content of a solution.
    /// </summary>
    [Serializable]
    public class SolutionException : Exception
    {
        /// <summary>
        /// Both fields are readonly and are also carried through serialization.
        /// </summary>
        private readonly string solutionName;
        private readonly IDictionary<string, string> projectErrors;

        /// <summary>
        /// Gets the name of the solution for which the problem occurred.
        /// May be null if a project cannot be mapped to a specific solution file.
        /// </summary>
        public string SolutionName
        {
            get { return solutionName; }
        }

        /// <summary>
        /// Gets the names of projects for which there are errors.
        /// </summary>
        public IEnumerable<string> ProjectNames
        {
            // A null error map reads as empty.
            get { return projectErrors == null ? Enumerable.Empty<string>() : projectErrors.Keys; }
        }

        /// <summary>
        /// Gets the items for which there are errors, regardless of the solutions to which they belong.
        /// </summary>
        public IEnumerable<string> ProjectErrors
        {
            get { return projectErrors == null ? Enumerable.Empty<string>() : projectErrors.Values; }
        }

        public SolutionException()
            : this(null)
        {
        }

        public SolutionException(string solutionName)
            : this(solutionName, null)
        {
        }

        public SolutionException(string solutionName, string errorMessage)
            : this(solutionName, errorMessage, null)
        {
        }

        /// <summary>
        /// The project error map is kept as the caller's instance, not copied.
        /// </summary>
        public SolutionException(string solutionName, string errorMessage,
            IDictionary<string, string> projectErrors)
            : base(errorMessage)
        {
            this.solutionName = solutionName;
            this.projectErrors = projectErrors;
        }

        /// <summary>
        /// A map that was null is restored as null.
        /// </summary>
        protected SolutionException(SerializationInfo serializationInfo, StreamingContext streamingContext)
            : base(serializationInfo, streamingContext)
        {
            solutionName = serializationInfo.GetString("SolutionName");
            projectErrors = (IDictionary<string, string>) serializationInfo.GetValue("ProjectErrors", typeof (IDictionary<string, string>));
        }

        public override void GetObjectData(SerializationInfo serializationInfo, StreamingContext streamingContext)
        {
            base.GetObjectData(serializationInfo, streamingContext);

            serializationInfo.AddValue("SolutionName", solutionName);
            serializationInfo.AddValue("ProjectErrors", projectErrors);
        }

        /// <summary>
        /// Gets the error for the project or null if there is no error for it.
        /// </summary>
        /// <param name="projectName">The project name.</param>
        public string GetError(string projectName)
        {
            string error;
            // Returns null both when there are no errors at all and when the project is absent.
            if (projectErrors != null && projectErrors.TryGetValue(projectName, out error))
            {
                return error;
            }

            return null;
        }
    }
}
