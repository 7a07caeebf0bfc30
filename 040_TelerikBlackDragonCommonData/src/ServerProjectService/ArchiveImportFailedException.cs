/*
 * Serializable exception for a failed archive import, tagged MessageAsReason. It has only a
 * message constructor plus the protected one used when deserializing.
 */
using System;
using System.Runtime.Serialization;
using Telerik.BlackDragon.Common.ServiceModel.Http;

namespace Telerik.BlackDragon.Common.Data.ServerProjectService
{
	[Serializable]
	[MessageAsReason]
	public class ArchiveImportFailedException: Exception
	{
		protected ArchiveImportFailedException(SerializationInfo serializationInfo, StreamingContext streamingContext)
			: base(serializationInfo, streamingContext)
		{}
		public ArchiveImportFailedException(string message)
			: base(message)
		{}
	}
}
