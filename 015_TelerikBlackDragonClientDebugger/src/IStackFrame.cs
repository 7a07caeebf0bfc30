using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Represents a single bt entry
    /// </summary>
    public interface IStackFrame : IDebugObject
    {
        /// <summary>
        /// Identifies this frame within its thread.
        /// </summary>
        string Id { get; }

        /// <summary>
        /// Gets the module.
        /// </summary>
        /// <value>
        /// The module.
        /// </value>
        IModule Module { get; }

        /// <summary>
        /// The thread which this stack belongs to.
        /// </summary>
        IThread Thread { get; }

        /// <summary>
        /// Gets the name of the file.
        /// </summary>
        /// <value>
        /// The name of the file.
        /// </value>
        string FileName { get; }

        /// <summary>
        /// Gets the name of the function.
        /// </summary>
        /// <value>
        /// The name of the function.
        /// </value>
        string FunctionName { get; }

        /// <summary>
        /// Gets the source span.
        /// </summary>
        /// <value>
        /// The source span.
        /// </value>
        SourceSpan SourceSpan { get; }

        /// <summary>
        /// Evaluates the expression in the scope of this frame.
        /// </summary>
        Task<IEvaluationResult> ExecuteAsync(string expression);

        /// <summary>
        /// Returns the variables visible in this frame.
        /// </summary>
        Task<IEnumerable<IEvaluationResult>> GetLocalsAsync();
    }
}
