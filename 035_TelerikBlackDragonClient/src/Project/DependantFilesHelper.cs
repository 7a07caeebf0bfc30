/*
 * Pairs a file extension with a related one (.css with .less, .js with .ts) so callers can find a
 * file's companion and tell whether a file takes part in any pairing. Both lookups ignore case and
 * reject files with no extension.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Common.IO;
using Telerik.BlackDragon.Common;

namespace Telerik.BlackDragon.Client.Project
{
    public static class DependantFilesHelper
    {
		private static readonly ISet<string> dependencySet;
		/// <summary>
		/// One-way map from an extension to its paired extension; only the keys (.css, .js) can be
		/// resolved.
		/// </summary>
		private static readonly IDictionary<string, string> dependencyMap;

		static DependantFilesHelper()
		{
			dependencySet = new HashSet<string>(StringComparer.OrdinalIgnoreCase);

			dependencyMap =
				new Dictionary<string, string>(StringComparer.OrdinalIgnoreCase)
				{
					{ ".css", ".less" },
					{ ".js", ".ts" }
				};

			// The set holds both sides of every pair, so IsPotentialDependantFile accepts .less
			// and .ts as well as .css and .js.
			dependencySet.AddRange(dependencyMap.Keys);
			dependencySet.AddRange(dependencyMap.Values);
		}

		/// <summary>
		/// Gives the reference with its extension swapped through the map: a .js file is passed to
		/// ChangeFileExtension with .ts, while a .ts file returns false with a null reference.
		/// </summary>
		public static bool TryGetDependantFile(FileSystemReference fileReference, out FileSystemReference parentReference)
		{
			string extension = fileReference.GetFileExtension();
			string mappedExtension;
			if (!string.IsNullOrEmpty(extension) &&
				dependencyMap.TryGetValue(extension, out mappedExtension))
			{
				parentReference = fileReference.ChangeFileExtension(mappedExtension);
				return true;
			}

			parentReference = null;
			return false;
		}

		public static bool IsPotentialDependantFile(FileSystemReference fileReference)
		{
			string extension = fileReference.GetFileExtension();
			return !string.IsNullOrEmpty(extension) && dependencySet.Contains(extension);
		}
	}
}
