/*
 * Carries a Handled flag that handlers can set and an IsSimulated flag fixed at construction; the
 * parameterless constructor marks the arguments as not simulated.
 */
namespace Telerik.Windows.Controls.CodeEditor.Touch.HandlerArgs
{
    internal class TouchHandlerArgsBase
    {
        readonly bool isSimulated;

        public TouchHandlerArgsBase()
            : this(false)
        {
        }

        public TouchHandlerArgsBase(bool isSimulated)
        {
            this.isSimulated = isSimulated;
        }

        public bool Handled { get; set; }

        public bool IsSimulated
        {
            get
            {
                return this.isSimulated;
            }
        }
    }
}
