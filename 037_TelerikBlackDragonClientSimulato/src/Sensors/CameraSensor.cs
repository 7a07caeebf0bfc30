/*
 * Simulates the Cordova camera by letting the user pick an image file instead of taking a photo;
 * the constructor registers TakePicture under the "takePicture" action in the base class's method
 * table.
 */
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Services;
using Telerik.BlackDragon.Common;
using Telerik.BlackDragon.Common.Extensions;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Simulator.Sensors
{
	public class CameraSensor : SimulatorSensorBase
	{
		private const string SensorServiceName = "Camera";
		private const string TakePictureMethodName = "takePicture";

		[Import]
		public IFileDialogService FileDialogService { get; set; }

		public override string ServiceName
		{
			get
			{
				return SensorServiceName;
			}
		}

		public CameraSensor()
		{
			this.methods.Add(TakePictureMethodName, this.TakePicture);
		}

		private void TakePicture(CallbackInvocator invocator, string arguments)
		{
			TaskFactories.SynchronizationContextFactory.StartNew(() =>
			{
				// Argument 1 selects the result form: 0 returns the file contents, and any other
				// value returns a file URI. Argument 5 is the encoding: 1 narrows the dialog to
				// png, and any other value to jpg.
				int resultType = SensorArgumentsHelper.GetArgument<int>(arguments, 1);
			    int encodingType = SensorArgumentsHelper.GetArgument<int>(arguments, 5);
			    string extensionFilter = "jpg";
			    if (encodingType == 1)
			    {
			        extensionFilter = "png";
			    }

				IFileSystemEntry file = this.FileDialogService.BrowseForSingleFile(new FileTypeFilter("Image files ", extensionFilter));
				// If the dialog is cancelled no callback is made at all, so the page's success and
				// error handlers both stay pending.
				if (file != null)
				{
					string result = string.Empty;
					// dataUrl
					if (resultType == 0)
					{
						var cnt = file.Contents;
						byte[] data = cnt.ToByteArray();
						// The Base64 text carries no data: prefix.
						result = global::System.Convert.ToBase64String(data);
					}
					// fileUri
					else
					{
						var fileUri = new System.Uri(file.FullPath);
						result = fileUri.AbsoluteUri;
					}

					invocator.Success(result);
				}
			});
		}
	}
}
