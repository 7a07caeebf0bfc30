/*
 * Reads an error code from a Status reply and throws AfcException unless it is Success; replies of
 * other types, or Status payloads not exactly 8 bytes, pass silently.
 */
namespace iMobileDeviceSharp.Afc
{
	internal static class AfcPacketExtensions
	{
		internal static AfcErrorCode? GetErrorCode(this AfcPacket packet)
		{
			if (packet.Type == AfcPacketType.Status && packet.Data.Length == 8)
			{
				long code = System.BitConverter.ToInt64(packet.Data, 0);
				return (AfcErrorCode)code;
			}
			else
			{
				return null;
			}
		}

		[System.Diagnostics.DebuggerStepThrough]
		internal static void ThrowIfNotSuccessful(this AfcPacket packet)
		{
			AfcErrorCode? errorCode = packet.GetErrorCode();

			if (errorCode != null && errorCode != AfcErrorCode.Success)
			{
				throw new AfcException(errorCode.Value);
			}
		}
	}
}
