using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Project
{
	/// <summary>
	/// Maps a source map file back to the file it was generated for.
	/// </summary>
	public static class SourceMapFilesHelper
	{
		private const string SourceMapExtension = ".map";

		/// <summary>
		/// Checks if the extension of given file reference is eqal to the source map extension
		/// If it's true - changes the content of the variable given by <paramref name="parentReference"/>
		/// reference with the file reference to the original file
		/// </summary>
		public static bool TryGetMappedSourceFile(FileSystemReference fileReference, out FileSystemReference parentReference)
		{
			var extension = fileReference.GetFileExtension();

			// The comparison ignores case, so "app.js.MAP" also counts as a source map.
			if (SourceMapExtension.EqualsOrdinalIgnoreCase(extension))
			{
				// Dropping only the last extension turns "app.js.map" into "app.js".
				parentReference = fileReference.RemoveFileExtension();
				return true;
			}

			// The out value is null whenever the method returns false.
			parentReference = null;
			return false;
		}
	}
}
