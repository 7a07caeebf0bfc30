/*
 * Pairs a text span with an overridable text transform whose base version returns its input
 * unchanged.
 */
namespace Telerik.BlackDragon.Client.Text.Chaining
{
    public class ChainingSpan
    {
        public ChainingSpan(TextSpan span)
        {
            Span = span;
        }

        public TextSpan Span
        {
            get;
            private set;
        }

        public virtual string Transform(string param)
        {
            return param;
        }
    }
}
