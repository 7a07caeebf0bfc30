using System;
using System.Runtime.Serialization;

using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.ServerProjectService
{
    /// <summary>
    /// An exception thrown by the <see cref="ServerProjectService">Server Project Service</see> when it is asked to
    /// create a new project in a solution that cannot be found.
    /// </summary>
    [Serializable]
	[ReasonPhrase("Solution Not Found")]
	public class SolutionNotFoundException : Exception
	{
		/// <summary>
		/// Used only by the parameterless constructor.
		/// </summary>
		const string DefaultErrorMessage = "Unable to create project in the specified solution. " +
			"The current account does not contain a solution with specified name.";

		public SolutionNotFoundException(string message) : base(message) { }

		/// <summary>
		/// Lets callers throw without text and still get a readable message.
		/// </summary>
		public SolutionNotFoundException() : base(DefaultErrorMessage) { }

		/// <summary>
		/// Rebuilds the exception after serialization.
		/// </summary>
		protected SolutionNotFoundException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{ }
	}
}
