/*
 * Exception carrying an AFC error code, whose enum name also becomes the message.
 */
using System;

namespace iMobileDeviceSharp.Afc
{
	public class AfcException : Exception
	{
		public AfcErrorCode ErrorCode
		{
			get;
			private set;
		}

		public AfcException(AfcErrorCode errorCode)
			: base(errorCode.ToString())
		{
			this.ErrorCode = errorCode;
		}
	}
}
