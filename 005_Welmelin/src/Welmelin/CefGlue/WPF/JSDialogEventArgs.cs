/*
 * Carries a JavaScript alert, confirm or prompt to subscribers and back: handlers read Message and
 * DefaultValue, then set Handled, ReturnValue and UserInput. The one-argument constructor sets
 * DefaultValue to an empty string.
 */
using System;

namespace Welmelin.CefGlue.WPF
{
    public class JSDialogEventArgs: EventArgs
    {
        #region Properties

        public string Message { get; set; }
        public string DefaultValue { get; set; }
        public string UserInput { get; set; }
        public bool Handled { get; set; }
        public bool ReturnValue { get; set; }

        #endregion

        #region ctor()

        public JSDialogEventArgs(string message)
            : this(message, string.Empty)
        {
        }

        public JSDialogEventArgs(string message, string defaultValue)
        {
            this.Message = message;
            this.DefaultValue = defaultValue;
        }

        #endregion
    }
}
