/*
 * A placeholder document for a file reference, whose reload and save do nothing and each return an
 * already completed task.
 */
using System.Threading.Tasks;
using Telerik.BlackDragon.Common.IO;

namespace Telerik.BlackDragon.Client.Documents
{
	public class LoadingDocument : Document
	{
		public LoadingDocument(FileSystemReference fileSystemReference)
			: base(fileSystemReference)
		{

		}

		public override Task ReloadAsync()
		{
			return TaskCompletionSource.CompletedTask;
		}

		protected override Task SaveCore()
		{
			return TaskCompletionSource.CompletedTask;
		}
	}
}
