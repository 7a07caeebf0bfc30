using System;
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    /// <summary>
    /// Represents an object primary part of the <see cref="IEvaluationResult" />.
    /// This is the weakly typed version of the object.
    /// </summary>
    public enum ObjectType
    {
        /// <summary>
        /// Represents unknown object type
        /// </summary>
        Undefined,
        /// <summary>
        /// Represents boolean object type
        /// </summary>
        Boolean,
        /// <summary>
        /// Represents number object type
        /// </summary>
        Number,
        /// <summary>
        /// Represents string object type
        /// </summary>
        String,
        /// <summary>
        /// Represents object object type
        /// </summary>
        Object,
        /// <summary>
        /// Represents function object type
        /// </summary>
        Function
    }

    /// <summary>
    /// Represents single evaluation result.
    /// </summary>
    public interface IEvaluationResult : IDebugObject
    {
        /// <summary>
        /// Id, Expression, TypeName and ExceptionText describe one evaluated value; ExceptionText
        /// is for an evaluation that threw.
        /// </summary>
        string Id { get; }
        string Expression { get; }
        string TypeName { get; }
        string ExceptionText { get; }
        /// <summary>
        /// Represents full name path to the evaluation result (i.e: 'window.testValues[0]')
        /// </summary>
        string FullExpression { get; set; }

        /// <summary>
        /// Represents the value as hexadecimal.
        /// </summary>
        string HexValue { get; }

        /// <summary>
        /// Represents the value as string.
        /// </summary>
        string StringValue { get; }

        /// <summary>
        /// Represents type of the object which is underlying the value of <see cref="IEvaluationResult"/>.
        /// </summary>
        ObjectType ObjectType { get; }

        /// <summary>
        /// Represents if the results is valide (i.e. is in scope).
        /// </summary>
        bool IsValidResult { get; }

        /// <summary>
        /// Represents if the evaluation is read-only.
        /// </summary>
        bool IsReadOnly { get; }

        /// <summary>
        /// Represents if this evaluation can be expanded to children evaluations.
        /// </summary>
        bool IsExpandable { get; }

        /// <summary>
        /// Asynchronously returns all children evaluations if the are any.
        /// </summary>
        /// <returns></returns>
        Task<IEnumerable<IEvaluationResult>> GetChildrenAsync();
    }
}
