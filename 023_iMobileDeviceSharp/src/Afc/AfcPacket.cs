/*
 * Holds an AFC packet's type and payload; the string constructor encodes UTF-8 with a trailing NUL
 * byte.
 */
namespace iMobileDeviceSharp.Afc
{
	internal class AfcPacket
	{
		public AfcPacketType Type
		{
			get;
			private set;
		}

		public byte[] Data
		{
			get;
			private set;
		}

		public AfcPacket(AfcPacketType type, byte[] data)
		{
			this.Type = type;
			this.Data = data;
		}

		public AfcPacket(AfcPacketType type, string data)
			: this(type, System.Text.Encoding.UTF8.GetBytes(data + '\0')) { }
	}
}
