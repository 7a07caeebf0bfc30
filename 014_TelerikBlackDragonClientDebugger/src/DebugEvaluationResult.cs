/*
 * One evaluated expression, with its id, type, expression texts, string and hex forms, exception
 * text, and flags for expandable, read-only and valid. Child results are fetched on demand through
 * the bridge.
 */
using System.Collections.Generic;
using System.Threading.Tasks;

namespace Telerik.BlackDragon.Client.DebuggerEngine
{
    internal class DebugEvaluationResult : DebugObjectBase, IEvaluationResult
    {
        public string Id { get; set; }

        public ObjectType ObjectType { get; set; }

        public string TypeName { get; set; }

        public string Expression { get; set; }

        public string FullExpression { get; set; }

        public string StringValue { get; set; }

        public string HexValue { get; set; }

        public string ExceptionText { get; set; }

        public bool IsExpandable { get; set; }

        public bool IsReadOnly { get; set; }

        public bool IsValidResult { get; set; }

        public DebugEvaluationResult(IBridgeProcess bridge)
            : base(bridge)
        {
        }

        /// <summary>
        /// Each call goes to the bridge with this result. IsExpandable is not checked and nothing
        /// is cached here.
        /// </summary>
        public Task<IEnumerable<IEvaluationResult>> GetChildrenAsync()
        {
            return Bridge.GetChildrenAsync(this);
        }
    }
}
