using System;
using System.Collections.Generic;
using System.IO;
using System.Threading.Tasks;
using iMobileDeviceSharp.Transport;

namespace iMobileDeviceSharp.Afc
{
	/// <summary>
	/// Provides ability to interact with the AFC services provided by Apple.
	/// </summary>
	public sealed class AfcClient : IDisposable
	{
		public const string AfcServiceName = "com.apple.afc";

		#region Member Variables

		private readonly AfcConnection afcConnection;

		#endregion

		/// <summary>
		/// Initializes a new instance of the AfcClient class.
		/// </summary>
		/// <param name="connection">
		/// The stream connection that supports sending/receiving data using the AFC protocol.
		/// </param>
		public AfcClient(IStreamConnection connection)
		{
			this.afcConnection = new AfcConnection(connection);
		}

		/// <summary>
		/// Retrieves information about a specified file or directory.
		/// </summary>
		/// <param name="path">The path to the file or directory.</param>
		public async Task<AfcStat> GetFileInfoAsync(string path)
		{
			// The string overload of AfcPacket appends the NUL terminator, so callers pass the
			// bare path.
			AfcPacket request = new AfcPacket(AfcPacketType.GetFileInfo, path);

			AfcPacket response = await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);

			return new AfcStat(System.Text.Encoding.UTF8.GetString(response.Data));
		}

		/// <summary>
		/// Renames the file or directory specified by oldName to newName.
		/// </summary>
		/// <param name="oldPath">
		/// The path of the file or directory to rename.
		/// </param>
		/// <param name="newPath">
		/// The new path to be assigned to the specified file or directory.
		/// </param>
		public async Task RenameAsync(string oldPath, string newPath)
		{
			// Each path is sent NUL-terminated and the two are packed back to back, so the device
			// splits them at the first NUL.
			byte[] oldPathBuffer = System.Text.Encoding.UTF8.GetBytes(oldPath + '\0');
			byte[] newPathBuffer = System.Text.Encoding.UTF8.GetBytes(newPath + '\0');

			byte[] buffer = new byte[oldPathBuffer.Length + newPathBuffer.Length];

			Buffer.BlockCopy(oldPathBuffer, 0, buffer, 0, oldPathBuffer.Length);
			Buffer.BlockCopy(newPathBuffer, 0, buffer, oldPathBuffer.Length, newPathBuffer.Length);

			AfcPacket request = new AfcPacket(AfcPacketType.Rename, buffer);

			await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);
		}

		/// <summary>
		/// Creates the specified directory.
		/// </summary>
		/// <param name="path">
		/// The path to the new directory.
		/// </param>
		public async Task CreateDirectoryAsync(string path)
		{
			AfcPacket request = new AfcPacket(AfcPacketType.MakeDirectory, path);

			await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);
		}

		/// <summary>
		/// Removes the file or directory specified by path.
		/// </summary>
		/// <param name="path">
		/// The path of the file or directory to remove.
		/// </param>
		public async Task RemovePathAsync(string path)
		{
			AfcPacket request = new AfcPacket(AfcPacketType.RemovePath, path);

			await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);
		}
		
		/// <summary>
		/// Retrieves the list of contents in the specified directory.
		/// </summary>
		/// <param name="path">
		/// The path to the directory whose contents to get.
		/// </param>
		public async Task<IEnumerable<string>> GetDirectoryContentsAsync(string path)
		{
			AfcPacket request = new AfcPacket(AfcPacketType.ReadDirectory, path);

			AfcPacket response = await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);

			List<byte> buffer = new List<byte>(response.Data);
			List<string> directoryContents = new List<string>();

			using (MemoryStream stream = new MemoryStream(buffer.ToArray()))
			using (BinaryReader reader = new BinaryReader(stream))
			{
				// Entries are NUL-separated; reading stops once the whole payload is consumed.
				while (stream.Position < buffer.Count)
				{
					directoryContents.Add(reader.ReadNullTerminatedString());
				}
			}

			// Remove drops only the first empty entry, such as one produced by a trailing NUL.
			directoryContents.Remove(string.Empty);

			return directoryContents;
		}

		public async Task<Stream> OpenFileAsync(string path, FileAccess access)
		{
			// The size is fetched before opening so the stream knows the file length without
			// another round trip. A write-only open creates or truncates the file (which may not
			// exist yet), so its length starts at 0.
			long fileSize = 0;
			if (access != FileAccess.Write)
			{
				AfcStat stat = await this.GetFileInfoAsync(path).ConfigureAwait(false);
				fileSize = stat.Size;
			}

			long handle = await this.OpenFileAsync(path, this.FileAccessToAfcFileMode(access)).ConfigureAwait(false);
			AfcStream stream = new AfcStream(this, handle, fileSize, access);

			return stream;
		}

		/// <summary>
		/// Read opens the file read-only, so reading needs no write permission on the device.
		/// </summary>
		private AfcFileMode FileAccessToAfcFileMode(FileAccess access)
		{
			switch (access)
			{				
				case FileAccess.Read:
					return AfcFileMode.ReadOnly;
				case FileAccess.Write:
					return AfcFileMode.WriteOnly;
				case FileAccess.ReadWrite:
				default:
					return AfcFileMode.ReadWrite;
			}
		}

		/// <summary>
		/// Values are sent on the wire as 64-bit little-endian mode numbers.
		/// </summary>
		private enum AfcFileMode : long
		{
			ReadOnly = 1,
			ReadWrite = 2,
			WriteOnly = 3
		}

		private async Task<long> OpenFileAsync(string path, AfcFileMode mode)
		{
			byte[] pathBuffer = System.Text.Encoding.UTF8.GetBytes(path + '\0');
			// Layout is an 8-byte mode followed by the NUL-terminated path.
			byte[] buffer = new byte[pathBuffer.Length + 8];

			BitConverter.GetBytes((long)mode).CopyTo(buffer, 0);
			Buffer.BlockCopy(pathBuffer, 0, buffer, 8, pathBuffer.Length);

			AfcPacket request = new AfcPacket(AfcPacketType.FileOpen, buffer);

			AfcPacket response = await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);

			// The reply's first 8 bytes hold the handle used by every later file call.
			var handle = BitConverter.ToInt64(response.Data, 0);

			return handle;
		}

		internal async Task CloseFileAsync(long handle)
		{
			byte[] buffer = BitConverter.GetBytes(handle);
			AfcPacket request = new AfcPacket(AfcPacketType.FileClose, buffer);

			await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);
		}

		internal async Task<byte[]> ReadFileAsync(long handle, long bytesToRead)
		{
			List<byte> buffer = new List<byte>();

			// Loops until the requested count arrives; each reply is appended whole, so the result
			// may exceed bytesToRead.
			while (buffer.Count < bytesToRead)
			{
				var leftToRead = bytesToRead - buffer.Count;
				// Each request asks for at most int.MaxValue bytes, e.g. 3 GB left asks for
				// 2147483647 first.
				long count = leftToRead < int.MaxValue ? leftToRead : int.MaxValue;
				byte[] buf = new byte[16];

				BitConverter.GetBytes(handle).CopyTo(buf, 0);
				BitConverter.GetBytes(count).CopyTo(buf, 8);

				var request = new AfcPacket(AfcPacketType.FileRead, buf);
				AfcPacket response = await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);

				buffer.AddRange(response.Data);
			}

			return buffer.ToArray();
		}

		internal async Task<long> WriteFileAsync(long handle, byte[] buffer)
		{
			long written = 0;

			while (written < buffer.Length)
			{
				var leftToWrite = buffer.Length - written;
				// Writes go out in chunks of at most 0x8000 bytes; 70000 bytes takes 32768, 32768,
				// then 4464.
				long count = leftToWrite < 0x8000 ? leftToWrite : 0x8000;
				// Each chunk packet is the 8-byte handle followed by the chunk data.
				byte[] buf = new byte[8 + count];

				BitConverter.GetBytes(handle).CopyTo(buf, 0);
				Buffer.BlockCopy(buffer, (int)written, buf, 8, (int)count);

				var request = new AfcPacket(AfcPacketType.FileWrite, buf);
				AfcPacket response = await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);

				written += count;
			}

			return written;
		}

		internal async Task<long> GetPositionAsync(long handle)
		{
			byte[] buffer = BitConverter.GetBytes(handle);
			var request = new AfcPacket(AfcPacketType.FileTell, buffer);
			AfcPacket response = await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);

			return BitConverter.ToInt64(response.Data, 0);
		}

		internal async Task SetPositionAsync(long handle, long position)
		{
			// Layout is an 8-byte handle, an 8-byte origin (0, from the start) and the 8-byte
			// position.
			byte[] buffer = new byte[24];

			BitConverter.GetBytes(handle).CopyTo(buffer, 0);
			BitConverter.GetBytes(0L).CopyTo(buffer, 8);
			BitConverter.GetBytes(position).CopyTo(buffer, 16);

			var request = new AfcPacket(AfcPacketType.FileSeek, buffer);

			await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);
		}

		internal async Task SetLengthAsync(long handle, long newLength)
		{
			byte[] buffer = new byte[16];

			BitConverter.GetBytes(handle).CopyTo(buffer, 0);
			// Layout is an 8-byte handle then the new size at offset 8.
			BitConverter.GetBytes(newLength).CopyTo(buffer, 8);

			var request = new AfcPacket(AfcPacketType.SetFileSize, buffer);

			await this.SendAndThrowIfNotSuccessful(request).ConfigureAwait(false);
		}

		/// <summary>
		/// Send and receive run back to back, so calls on one client must not overlap or replies
		/// could pair with the wrong request.
		/// </summary>
		private async Task<AfcPacket> SendAndThrowIfNotSuccessful(AfcPacket packet)
		{
			await this.afcConnection.SendAsync(packet).ConfigureAwait(false);
			var result = await this.afcConnection.ReceiveAsync().ConfigureAwait(false);

			// Only a Status reply carrying a non-success code throws; any other reply is returned
			// as is.
			result.ThrowIfNotSuccessful();

			return result;
		}

		#region IDisposable Members

		public void Dispose()
		{
			this.afcConnection.Dispose();
		}

		#endregion
	}
}
