/*
 * Class attribute holding a single reason phrase string, set once through the constructor; not
 * inherited by derived classes.
 */
using System;

namespace Telerik.BlackDragon.Common.ServiceModel.Http {
    [AttributeUsage(AttributeTargets.Class, AllowMultiple = false, Inherited = false)]
    public class ReasonPhraseAttribute : Attribute {
        public string ReasonPhrase { get; private set; }

        public ReasonPhraseAttribute(string reasonPhrase) {
            this.ReasonPhrase = reasonPhrase;
        }
    }
}
