/*
 * Backs an editable code document with the cloud code stored for one type of one application.
 * Loading fetches the code through the cloud code service. If the fetch fails, it falls back to a
 * template of empty before and after handlers for the read, create, update and delete events, each
 * of which calls done(). Either way, the text is written to local storage under the document's
 * file reference before it is returned. Saving pushes the current buffer text to the service and
 * then cleans the undo history.
 */
using System;
using System.Threading.Tasks;
using Telerik.BlackDragon.Client.Documents;
using Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive.Services;
using Telerik.BlackDragon.Client.IO;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Modules.DataNavigator.Everlive
{
	public class CloudCodeDocument : CodeDocument
	{
		const string CloudCodeDefaultText = "Everlive.Events.beforeRead(function(request, context, done) {\r\n" +
			"\t//Enter your custom code here\r\n" +
			"\r\n" +
			"\t//Call done() once you are finished\r\n" +
			"\tdone();\r\n" +
			"});\r\n" +
			"\r\n" +
			"Everlive.Events.afterRead(function(request, response, context, done) {\r\n" +
			"\r\n" +
			"\tdone();\r\n" +
			"});\r\n" +
			"\r\n" +
			"Everlive.Events.beforeCreate(function(request, context, done) {\r\n" +
			"\r\n" +
			"\tdone();\r\n" +
			"});\r\n" +
			"\r\n" +
			"Everlive.Events.afterCreate(function(request, response, context, done) {\r\n" +
			"\r\n" +
			"\tdone();\r\n" +
			"});\r\n" +
			"\r\n" +
			"Everlive.Events.beforeUpdate(function(request, context, done) {\r\n" +
			"\r\n" +
			"\tdone();\r\n" +
			"});\r\n" +
			"\r\n" +
			"Everlive.Events.afterUpdate(function(request, response, context, done) {\r\n" +
			"\r\n" +
			"\tdone();\r\n" +
			"});\r\n" +
			"\r\n" +
			"Everlive.Events.beforeDelete(function(request, context, done) {\r\n" +
			"\r\n" +
			"\tdone();\r\n" +
			"});\r\n" +
			"\r\n" +
			"Everlive.Events.afterDelete(function(request, response, context, done) {\r\n" +
			"\r\n" +
			"\tdone();\r\n" +
			"});\r\n";

		/// <summary>
		/// Looked up from the service provider on first access, not during construction.
		/// </summary>
		readonly Lazy<IEverliveCloudCodeService> everliveCloudCodeServiceLazy;
		readonly Guid applicationId;
		readonly Guid typeId;

		IEverliveCloudCodeService EverliveCloudCodeService
		{
			get { return everliveCloudCodeServiceLazy.Value; }
		}

		/// <summary>
		/// Fetched from the service provider on every access rather than held in a field.
		/// </summary>
		ILocalStorage LocalStorage
		{
			get { return ServiceProvider.GetService<ILocalStorage>(); }
		}

		public CloudCodeDocument(Guid applicationId, Guid typeId, FileSystemReference fileSystemReference, IServiceProvider serviceProvider)
			: base(fileSystemReference, serviceProvider)
		{
			this.applicationId = applicationId;
			this.typeId = typeId;

			everliveCloudCodeServiceLazy = new Lazy<IEverliveCloudCodeService>(() => ServiceProvider.GetService<IEverliveCloudCodeService>());
		}

		protected override async Task<IFileContents> GetContentsAsync()
		{
			var cloudCodeResult = await EverliveCloudCodeService.GetCloudCode(applicationId, typeId);
			IFileContents result;

			// A failed fetch is not reported here: the user gets the default template instead, and
			// that template is stored locally just as fetched code would be.
			if (cloudCodeResult.Success)
			{
				result = FileContents.FromString(cloudCodeResult.Value);
			}
			else
			{
				result = FileContents.FromString(CloudCodeDefaultText);
			}

			LocalStorage.Create(FileSystemReference, result);

			return result;
		}

		protected override async Task SaveCore()
		{
			await EverliveCloudCodeService.SetCloudCode(applicationId, typeId, TextBuffer.Text);
			// Reached only if SetCloudCode completes without throwing, so a failed upload leaves
			// the undo history uncleaned.
			UndoService.Clean();
		}
	}
}
