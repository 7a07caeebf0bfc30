/*
 * Holds the contents of a project's package.json in memory, edits its dependencies, dev
 * dependencies and per-package NativeScript variables, and reads or writes the file as JSON. The
 * edit methods return the model so calls can be chained; nothing reaches disk until SaveAsync.
 * FileSystemService and Logger must be imported before ReadFromFileAsync or SaveAsync is called.
 * Read and save failures set ErrorMessage and are logged instead of being thrown.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
	using System;
	using System.Collections.Generic;
	using System.ComponentModel.Composition;
	using System.Linq;
	using System.Threading.Tasks;
	using Helpers;
	using Mobile;
	using Telerik.BlackDragon.Common.Data.DependencyVariables;
	using Telerik.BlackDragon.Common.Data.NpmService;
	using Telerik.BlackDragon.Client.Services;
	using Logging;
	using Telerik.BlackDragon.Common.IO;

	public class PackageJsonModel : IPackageJsonModel
	{
		#region Fields

		/// <summary>
		/// Used only to read and write the file at FileReference.
		/// </summary>
		private readonly IWelmelinProject project;

		#endregion Fields

		#region Properties

		[Import]
		public IFileSystemService FileSystemService { get; set; }

		[Import]
		public ILogger Logger { get; set; }

		/// <summary>
		/// Valid until a read or save fails; only a successful save clears the error again.
		/// </summary>
		public bool IsValid
		{
			get
			{
				return string.IsNullOrEmpty(this.ErrorMessage);
			}
		}

		public string ErrorMessage { get; private set; }

		public PackageJsonContents Contents { get; private set; }

		public FileSystemReference FileReference { get; private set; }

		#endregion Properties

		#region Constructor

		/// <summary>
		/// FileReference is derived once from the project's file system reference, so project must
		/// not be null.
		/// </summary>
		public PackageJsonModel(PackageJsonContents contents, IWelmelinProject project)
		{
			this.Contents = contents;
			this.FileReference = PackageJsonModelHelper.GetPackageJsonFileReference(project.FileSystemReference);
			this.project = project;
		}

		#endregion

		#region IPackageJsonModel Members

		/// <summary>
		/// The indexer overwrites any existing version. A null defaultVariables drops any stored
		/// variables for the package; otherwise the defaults are merged in.
		/// </summary>
		public IPackageJsonModel AddDependency(string package, string version, IDependencyVariables defaultVariables)
		{
			this.Contents.Dependencies[package] = version;

			if (defaultVariables != null)
			{
				this.SetDefaultNativeScriptVariables(package, defaultVariables);
			}
			else
			{
				this.Contents.NativeScriptVariables.RemoveVariables(package);
			}

			return this;
		}

		public IPackageJsonModel RemoveDependency(string package)
		{
			this.Contents.Dependencies.Remove(package);
			this.Contents.NativeScriptVariables.RemoveVariables(package);

			return this;
		}

		public IPackageJsonModel AddDevDependency(string package, string version)
		{
			this.Contents.DevDependencies[package] = version;

			return this;
		}

		public IPackageJsonModel RemoveDevDependency(string package)
		{
			this.Contents.DevDependencies.Remove(package);

			return this;
		}

		/// <summary>
		/// Example: stored {a:"1", b:""} and defaults {b:"x", c:""} give: a is dropped as obsolete,
		/// b becomes "x", c is added as "", and the method returns true.
		/// </summary>
		public bool SetDefaultNativeScriptVariables(string packageName, IDependencyVariables defaultVariables)
		{
			var packageVariables = this.GetNativeScriptVariables(packageName);

			var obsoleteVariables = packageVariables.Data.Where(item => !defaultVariables.Data.ContainsKey(item.Key)).ToArray();

			obsoleteVariables.ForEach(obsoleteVariable => packageVariables.RemoveValue(obsoleteVariable.Key));

			// ToArray forces every default through SetDefaultNativeScriptVariable before Any runs,
			// so all defaults are applied rather than stopping at the first update.
			var anyUpdated = defaultVariables.Data.Select(variable => this.SetDefaultNativeScriptVariable(variable, packageVariables)).ToArray()
				.Any(isUpdated => isUpdated);

			if (anyUpdated)
			{
				this.Contents.NativeScriptVariables.SetVariables(packageName, packageVariables);
			}

			return anyUpdated;
		}

		/// <summary>
		/// Given values overwrite stored ones, other stored values stay, and the set is always
		/// written back.
		/// </summary>
		public void UpdateNativeScriptVariables(string packageName, IDependencyVariables variables)
		{
			var packageVariables = this.GetNativeScriptVariables(packageName);
			variables.Data.ForEach(variable => packageVariables.SetValue(variable.Key, variable.Value));

			this.Contents.NativeScriptVariables.SetVariables(packageName, packageVariables);
		}

		/// <summary>
		/// Contents is replaced only after a successful parse; a missing or unparsable file keeps
		/// the previous contents and sets ErrorMessage. A successful read leaves an earlier
		/// ErrorMessage in place.
		/// </summary>
		public async Task ReadFromFileAsync()
		{
			if (!this.FileSystemService.Exists(this.FileReference))
			{
				this.ErrorMessage = string.Format("Could not find {0}.", this.FileReference.Path);
			}
			else
			{
				// Failures while reading are outside the try block and reach the caller.
				var contents = await this.project.ReadFileAsync(this.FileReference);

				try
				{
					var packageJsonContents = Newtonsoft.Json.JsonConvert.DeserializeObject<PackageJsonContents>(contents.AsString());

					this.Contents = packageJsonContents;
				}
				catch (Exception ex)
				{
					this.Logger.LogSilently(ex);
					this.ErrorMessage = string.Format("Error parsing {0}: {1}.", this.FileReference.Path, ex.Message);
				}
			}
		}

		public async Task SaveAsync()
		{
			try
			{
				var packageJsonText = Newtonsoft.Json.JsonConvert.SerializeObject(this.Contents, Newtonsoft.Json.Formatting.Indented);
				var newContents = new MemoryFileContents(packageJsonText);

				await this.project.WriteFileAsync(this.FileReference, newContents);

				this.ErrorMessage = null;
			}
			catch(Exception ex)
			{
				this.Logger.LogSilently(ex);
				this.ErrorMessage = string.Format("Error saving {0}: {1}.", this.FileReference.Path, ex.Message);
			}
		}
		#endregion

		#region Private & Protected

		/// <summary>
		/// Sets the default when the key is absent (GetValue returns null) or when the stored value
		/// is empty and the default is not, and returns true. A non-empty stored value is always
		/// kept. Example: stored "" with default "" returns false.
		/// </summary>
		private bool SetDefaultNativeScriptVariable(KeyValuePair<string, string> defaultVariable, IDependencyVariables packageVariables)
		{
			var currentValue = packageVariables.GetValue(defaultVariable.Key);
			var containsKey = currentValue != null;
			var containsValue = !string.IsNullOrEmpty(currentValue);
			var defaultValueExists = !string.IsNullOrEmpty(defaultVariable.Value);
			
			if (((!containsValue) && defaultValueExists) || !containsKey)
			{
				packageVariables.SetValue(defaultVariable.Key, defaultVariable.Value);

				return true;
			}

			return false;
		}

		private IDependencyVariables GetNativeScriptVariables(string packageName)
		{
			// Anything that is not a PackageJsonVariables, including a missing entry, yields a new
			// empty set.
			var nativescriptVariables = this.Contents.NativeScriptVariables.GetVariables(packageName) as PackageJsonVariables;

			return nativescriptVariables ?? new PackageJsonVariables();
		}

		#endregion
	}
}
