/*
 * Exception type that carries only a message string.
 */
using System;

namespace Telerik.BlackDragon.Common.Settings
{
	public class TypeCreationException : Exception
	{
		public TypeCreationException(string message) : base(message)
		{
		}
	}
}
