/*
 * Thrown by JavascriptContext.Run for script errors. The message is copied from a native UTF-16
 * string. Source stays empty, and Line, StartColumn and EndColumn stay -1 as the constructor sets
 * them.
 */
using System;
using System.Runtime.CompilerServices;
using msclr.interop;

namespace Telerik.Javascript
{
	public class JavascriptException : System.Exception
	{
		internal unsafe JavascriptException(char* complaint)
			: base(new String(complaint))
		{
			mSource = String.Empty;
			mLine = -1;
			mStartColumn = -1;
			mEndColumn = -1;
		}

		public override String Source
		{
			get 
			{ 
				return mSource; 
			}
		}

		public virtual int Line
		{
			get 
			{ 
				return mLine; 
			}
		}

		public virtual int StartColumn
		{
			get 
			{ 
				return mStartColumn; 
			}
		}

		public virtual int EndColumn
		{
			get
			{
				return mEndColumn;
			}
		}

		private String mSource;
		private int mLine;
		private int mStartColumn;
		private int mEndColumn;
	}
}
