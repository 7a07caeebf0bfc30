/*
 * Carries the options for one completion request: a scope string, extra characters that count as
 * part of identifiers, and whether the request completes a member. All three are set once in the
 * constructor.
 */
using System.Collections.Generic;

namespace Telerik.BlackDragon.Client.Core.Text.Editor
{
    public class CompletionContext
    {
        public CompletionContext(string scope, IEnumerable<char> additionalIdentifierSymbols, bool isMemberCompletion)
        {
            this.Scope = scope;
            this.AdditionalIdentifierSymbols = additionalIdentifierSymbols;
            this.IsMemberCompletion = isMemberCompletion;
        }

        public bool IsMemberCompletion
        {
            get;
            private set;
        }

        public string Scope { get; private set; }

        public IEnumerable<char> AdditionalIdentifierSymbols
        {
            get; 
            private set;
        }
    }
}
