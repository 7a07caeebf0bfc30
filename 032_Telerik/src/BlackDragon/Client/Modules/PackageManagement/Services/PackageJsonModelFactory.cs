/*
 * Builds package.json models and fills their imports, because the models are created with new and
 * would otherwise lack a file service and logger. Create wraps contents the caller already has.
 * CreateAsync starts from empty contents and reads the file, so after a failed read the model
 * keeps empty contents and reports the error.
 */
namespace Telerik.BlackDragon.Client.Modules.PackageManagement.Services
{
	using System.ComponentModel.Composition;
	using System.Threading.Tasks;
	using Mobile;
	using Telerik.BlackDragon.Common.Data.NpmService;

	[Export(typeof(IPackageJsonModelFactory))]
	public class PackageJsonModelFactory : IPackageJsonModelFactory
	{
		[Import]
		public ICompositionService CompositionService { get; set; }

		public IPackageJsonModel Create(PackageJsonContents packageJsonContents, IWelmelinProject project)
		{
			var packageJsonModel = new PackageJsonModel(packageJsonContents, project);

			this.CompositionService.SatisfyImportsOnce(packageJsonModel);

			return packageJsonModel;
		}


		public async Task<IPackageJsonModel> CreateAsync(IWelmelinProject project)
		{
			var model = new PackageJsonModel(new PackageJsonContents(), project);
			this.CompositionService.SatisfyImportsOnce(model);

			await model.ReadFromFileAsync();

			return model;
		}
	}
}
