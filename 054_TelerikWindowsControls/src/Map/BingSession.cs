/*
 * Data contract whose single member holds the session id read from the serialized "sessionId" key.
 */
using System.Runtime.Serialization;

namespace Telerik.Windows.Controls.Map
{
	[DataContract]
	public class BingSession
	{
		[DataMember(Name = "sessionId")]
		public string SessionId { get;  set; }
	}
}
