/*
 * Holds the shared state and commands for view models that show the result of a build and let the
 * user save or locate the package. Navigation data is passed to SetBuildResults, which stores
 * either the built package or an error message. BuildSucceeded, HasBuildException and
 * BuildExceptionMessage are the bindable outcome of that step. The download command asks the file
 * dialog for a destination filtered by the subclass's PackageFileType and copies the package into
 * it. The folder command opens the directory that holds the package.
 */
using System;
using System.ComponentModel.Composition;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using Telerik.BlackDragon.Client;
using Telerik.BlackDragon.Client.Logging;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Client.UI.Commands;
using Telerik.BlackDragon.Client.UI.ViewModels;
using Telerik.BlackDragon.Client.UI.Wizard;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Mobile.Core.UI.ViewModels
{
	public abstract class DownloadViewModelBase : BusyViewModel, INavigationViewModel
	{
		private readonly DelegateCommand downloadCommand;
		private IFileContents builtPackage;
		private bool hasBuildException;
		private string buildExceptionMessage;
		private bool buildSucceeded;

		/// <summary>
		/// Each filter pairs a dialog description with one or more extensions; the last one accepts
		/// both apk and ipa files.
		/// </summary>
		protected readonly FileTypeFilter apkFileTypeFilter = new FileTypeFilter("application package file", "apk");
		protected readonly FileTypeFilter ipaFileTypeFilter = new FileTypeFilter("iPhone application archive", "ipa");
		protected readonly FileTypeFilter xapFileTypeFilter = new FileTypeFilter("windows phone package", "xap");
		protected readonly FileTypeFilter apkAndIpaFileTypeFilter = new FileTypeFilter("application package", "apk", "ipa");

		[Import]
		public IFileDialogService FileDialogService { get; set; }

		[Import]
		public ILogger Logger { get; set; }

		public ICommand DownloadCommand { get { return this.downloadCommand; } }

		public ICommand OpenContaingFolderCommand { get; private set; }

		public string BuildExceptionMessage
		{
			get
			{
				return this.buildExceptionMessage;
			}

			private set
			{
				if(this.buildExceptionMessage != value)
				{
					this.buildExceptionMessage = value;
					this.RaisePropertyChanged("BuildExceptionMessage");
				}
			}
		}

		public bool HasBuildException
		{
			get
			{
				return this.hasBuildException;
			}

			private set
			{
				if(this.hasBuildException != value)
				{
					this.hasBuildException = value;
					this.RaisePropertyChanged("HasBuildException");
				}
			}
		}

		public bool BuildSucceeded
		{
			get
			{
				return this.buildSucceeded;
			}

			set
			{
				if(this.buildSucceeded != value)
				{
					this.buildSucceeded = value;
					this.RaisePropertyChanged("BuildSucceeded");
				}
			}
		}

		public IFileContents BuiltPackage { get { return this.builtPackage; } }

		/// <summary>
		/// Subclasses return one of the filters above, and the save dialog uses it.
		/// </summary>
		protected abstract FileTypeFilter PackageFileType{ get; }

		public DownloadViewModelBase()
		{
			this.downloadCommand = new DelegateCommand(this.DownloadPackage);
			this.OpenContaingFolderCommand = new DelegateCommand(this.OpenContaingFolder);
		}

		/// <summary>
		/// The explicit interface member forwards to a protected virtual method, so subclasses can
		/// react to navigation without a public override.
		/// </summary>
		void INavigationViewModel.OnNavigating(object data)
		{
			this.OnNavigating(data);
		}

		protected virtual void OnNavigating(object data)
		{ }

		/// <summary>
		/// Data that is null or not a BuildResult becomes "Unexpected exception." A result with
		/// both a package and an exception ends as a failure, because the exception is applied
		/// second. A result with neither leaves the state unchanged.
		/// </summary>
		protected void SetBuildResults(object data)
		{
			var result = data as BuildResult;
			if(result != null)
			{
				if(result.PackageContents != null)
				{
					this.SetBuiltPackage(result.PackageContents);
				}

				if(result.Exception != null)
				{
					this.SetBuildException(result.Exception.Message);
					this.Logger.LogException(result.Exception);
				}
			}
			else
			{
				this.SetBuildException("Unexpected exception.");
			}
		}

		protected void SetBuiltPackage(IFileContents builtPackage)
		{
			this.builtPackage = builtPackage;
			// The old BuildExceptionMessage is kept here; only ClearPreviousBuildData empties it.
			this.HasBuildException = false;
			this.BuildSucceeded = true;
		}

		protected void SetBuildException(string exceptionMessage)
		{
			this.BuildExceptionMessage = exceptionMessage;
			this.HasBuildException = true;
			this.BuildSucceeded = false;
		}

		protected void ClearPreviousBuildData()
		{
			this.BuildSucceeded = false;
			this.HasBuildException = false;
			this.BuildExceptionMessage = string.Empty;
		}

		private void OpenContaingFolder()
		{
			// The package is opened only to learn its file path. If the stream is not a
			// FileStream, nothing happens.
			using(var stream = this.builtPackage.OpenRead())
			{
				var fileStream = stream as FileStream;

				if(fileStream != null)
				{
					Process.Start(Path.GetDirectoryName(fileStream.Name));
				}
			}
		}

		/// <summary>
		/// Every failure while saving, including a throwing dialog or write, is logged and not rethrown, so the
		/// command never propagates an exception to the UI.
		/// </summary>
		private void DownloadPackage()
		{
			try
			{
				this.ProcessDownloadPackage();
			}
			catch(Exception ex)
			{
				this.Logger.LogException(ex);
			}
		}

		private void ProcessDownloadPackage()
		{
			var destinationStream = this.FileDialogService.OpenWrite(this.PackageFileType);
			// A null stream means the dialog returned no destination, so nothing is written.
			if(destinationStream == null)
			{
				return;
			}

			DownloadViewModelBase.SavePackageToLocalStorage(this.builtPackage, destinationStream);
		}

		protected static void SavePackageToLocalStorage(IFileContents package, Stream destinationStream)
		{
			// The using block disposes the destination after the save, so callers hand over
			// ownership of the stream.
			using(destinationStream)
			{
				package.SaveToStream(destinationStream);
			}
		}
	}
}
