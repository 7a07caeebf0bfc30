/*
 * Frames AFC packets over a stream connection. Each send writes a 40-byte header (magic, total
 * length, a second length field, a running packet counter and the type) followed by the payload.
 * Each receive reads a 40-byte header, checks the magic, then reads the payload in chunks of at
 * most 32 KiB.
 */
using System;
using System.IO;
using System.Threading.Tasks;
using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp.Afc 
{
	internal class AfcConnection : PacketConnectionBase<AfcPacket>
	{
		#region Constants
		/// <summary>
		/// The header is five 8-byte fields: magic, total length, second length, packet counter and
		/// type.
		/// </summary>
		const long HeaderLength = 40;

		static readonly byte[] afcHeaderMagic = new byte[]
			{
				0x43,
				0x46,
				0x41,
				0x36,
				0x4C,
				0x50,
				0x41,
				0x41
			};

		#endregion

		#region Member Variables

		/// <summary>
		/// Sequence number written into each outgoing header; it starts at 0 and is bumped before
		/// the bytes reach the stream, so it advances even if that send fails.
		/// </summary>
		long packetCounter;

		#endregion

		public AfcConnection(IStreamConnection innerConnection)
			: base(innerConnection)
		{
			this.packetCounter = 0;
		}

		protected override Task SendCoreAsync(AfcPacket packet)
		{
			// The total counts the header plus the payload, e.g. an 11-byte payload gives 51.
			long entireLength = packet.Data.LongLength + AfcConnection.HeaderLength;

			using (MemoryStream stream = new MemoryStream())
			using (BinaryWriter writer = new BinaryWriter(stream))
			{
				writer.Write(AfcConnection.afcHeaderMagic);
				writer.Write(entireLength);

				// For FileRefWrite the second length field holds a fixed value instead of the
				// total length.
				if (packet.Type == AfcPacketType.FileRefWrite)
				{
					writer.Write(48L);
				}
				else
				{
					writer.Write(entireLength);
				}

				writer.Write(packetCounter);
				writer.Write((long)packet.Type);
				writer.Write(packet.Data);
				writer.Flush();

				packetCounter++;

				byte[] buffer = stream.ToArray();
				return this.StreamConnection.SendAsync(buffer, 0, buffer.Length);
			}
		}

		protected override async Task<AfcPacket> ReceiveCoreAsync()
		{
			var buffer = new byte[40];
			int read = await this.StreamConnection.ReceiveAsync(buffer, 40).ConfigureAwait(false);

			if (read < 40)
			{
				throw new AfcException(AfcErrorCode.AfcErrDataSize);
			}
			// Header bytes 0 to 7 must equal the magic, or the reply is rejected before its length
			// is trusted.
			if (!buffer.Slice(0, 8).BytewiseCompareApple(AfcConnection.afcHeaderMagic))
			{
				throw new AfcException(AfcErrorCode.AfcErrMissingFileAttribute);
			}

			// Offset 8 holds the total length, so subtracting the header gives the payload size,
			// e.g. 48 gives 8 bytes; the check rejects totals below 40 and payloads too large for
			// an array.
			long length = BitConverter.ToInt64(buffer, 8) - 40;

			if (length < 0 || length > int.MaxValue)
			{
				throw new AfcException(AfcErrorCode.AfcErrDataSize);
			}

			// The type is the fifth field at offset 32; the counter at offset 24 is not checked.
			AfcPacketType type = (AfcPacketType)BitConverter.ToInt64(buffer, 32);
			byte[] data;

			using (MemoryStream stream = new MemoryStream())
			{
				// The chunk is at most 0x8000 bytes and smaller for short payloads; an empty
				// payload gives an empty chunk, skips the loop and yields empty Data.
				byte[] chunk = new byte[(int)Math.Min(length, 0x8000)];
				long received = 0;

				while (received < length) 
				{
					int count = (int)Math.Min(length - received, chunk.Length);
					
					// A receive may return fewer bytes than asked for, so the loop continues until
					// length bytes arrive; zero means the stream ended and is treated as a size
					// error.
					read = await this.StreamConnection.ReceiveAsync(chunk, 0, count).ConfigureAwait(false);

					if (read <= 0)
					{
						throw new AfcException(AfcErrorCode.AfcErrDataSize);
					}

					stream.Write(chunk, 0, read);
					received += read;
				}

				data = stream.ToArray();
			}

			return new AfcPacket(type, data);
		}

		protected override void Dispose(bool disposing)
		{
			base.Dispose(disposing);
		}
	}
}
