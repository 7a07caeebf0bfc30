/*
 * Lists the Bower packages installed in a project folder on disk. GetInstalledPackages asks
 * GetBowerComponentsDirectoryName for the components folder, which is the directory setting of a
 * .bowerrc file or else the default. It then turns each subfolder into a PackageData through
 * ExtractPackageData. A subfolder is dropped without error when it has no info file or when its
 * JSON is malformed or null.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Newtonsoft.Json;
using Telerik.BlackDragon.Common.Data;

namespace Telerik.BlackDragon.Common.Data.PackageManagerService
{
    public static class BowerPackagesHelper
	{
		public static string GetBowerComponentsDirectoryName(string projectPath)
		{
			string bowerrcPath = Path.Combine(projectPath, ".bowerrc");
			if(File.Exists(bowerrcPath))
			{
				try
				{
					// A .bowerrc with malformed JSON is ignored and falls through to the default,
					// but file read errors are not caught here.
					dynamic bowerrcData = JsonConvert.DeserializeObject(File.ReadAllText(bowerrcPath));
					if (bowerrcData != null && bowerrcData.directory != null)
						return bowerrcData.directory;
				}
				catch(JsonReaderException)
				{}
			}

			return BowerDefaultDirectory;
		}

		const string BowerDefaultDirectory = "bower_components";
		public const string BowerJsonFileName = "bower.json";

		public static IEnumerable<PackageData> GetInstalledPackages(string projectAbsolutePath)
		{
			string bowerComponentsDir = GetBowerComponentsDirectoryName(projectAbsolutePath);
			string bowerComponentsPath = Path.Combine(projectAbsolutePath, bowerComponentsDir);

			if (!Directory.Exists(bowerComponentsPath))
			{
				return Enumerable.Empty<PackageData>();
			}

			IEnumerable<string> installedPackages = Directory.EnumerateDirectories(bowerComponentsPath);

			// ToArray does the disk reads now, so the result is a fixed snapshot rather than a
			// query that reads the folder again on each enumeration.
			return installedPackages.Select(ExtractPackageData).Where(packageData => packageData != null).ToArray();
		}

		private static PackageData ExtractPackageData(string componentPath)
		{
			// Takes the first info file that exists, in the order of bowerComponentInfoFiles, so
			// .bower.json wins over bower.json, which wins over component.json.
			string packageInfoPath = bowerComponentInfoFiles.Select(fileName => Path.Combine(componentPath, fileName)).FirstOrDefault(File.Exists);
			if (packageInfoPath == null)
			{
				return null;
			}

			string content = File.ReadAllText(packageInfoPath);
			dynamic packageInfo;
			try
			{
				packageInfo = JsonConvert.DeserializeObject(content);
			}
			catch (JsonReaderException)
			{
				return null;
			}

			if (packageInfo == null)
			{
				return null;
			}

			var packageData = new PackageData();
			// The name is the component's folder, not a name from the JSON. For
			// bower_components/jquery/.bower.json it is jquery.
			packageData.Name = Path.GetFileName(Path.GetDirectoryName(packageInfoPath));
			packageData.Version = packageInfo.version;
			return packageData;
		}

		private static readonly string[] bowerComponentInfoFiles = new string[] {
			".bower.json",
			"bower.json",
			"component.json",
		};
	}
}
