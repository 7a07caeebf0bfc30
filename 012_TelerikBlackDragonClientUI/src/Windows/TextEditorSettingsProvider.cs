/*
 * Supplies settings page descriptors for a Text Editor page with HTML and TypeScript pages under
 * it, linked through ParentPageKey. Only the TypeScript descriptor gets a factory delegate, which
 * builds its view from the imported ExportFactory.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Composition;
using Telerik.BlackDragon.Client.UI.Settings;

namespace Telerik.BlackDragon.Client.UI.Windows
{
	[IdentifiableExport(typeof(ISettingDescriptorsProvider), Identifier = "TextEditorSettingsProvider")]
	public class TextEditorSettingsProvider : ISettingDescriptorsProvider
	{
		[Import]
		public ExportFactory<TypeScriptSettingsView> TypeScriptEngineSettingsPageViewFactory { get; set; }

		/// <summary>
		/// As an iterator, this builds new descriptor objects on every enumeration.
		/// </summary>
		public IEnumerable<IConfigurationPageDescriptor> GetPageDescriptors()
		{
			yield return new ConfigurationPageDescriptor { PageKey = "TextEditorPageKey", PageName = "Text Editor", Category = "General", PagePriority = 500 };
			yield return new ConfigurationPageDescriptor { PageKey = "HtmlPageKey", PageName = "HTML", Category = "General", ParentPageKey = "TextEditorPageKey", PagePriority = 900 };
			// The descriptor holds the method as a delegate, so the TypeScript view is built only
			// when that delegate is called, not when the descriptors are listed.
			yield return new ConfigurationPageDescriptor(this.CreateTypeScriptEngineSettingsPageView) { PageKey = "TypeScriptPageKey", PageName = "TypeScript", Category = "General", ParentPageKey = "TextEditorPageKey", PagePriority = 800 };
		}

		private IConfigurationPage CreateTypeScriptEngineSettingsPageView()
		{
			return this.TypeScriptEngineSettingsPageViewFactory.CreateExport().Value;
		}
	}
}
