using System.Xml.Serialization;

namespace Telerik.BlackDragon.Common.Templating.VisualStudio
{
	/// <summary>
	/// The Project element of a template's content: the project file and its folders and items.
	/// </summary>
	[XmlType(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vstemplate/2005")]
	public class VSTemplateTemplateContentProject
	{
		[XmlElement("Folder", typeof(Folder))]
		[XmlElement("ProjectItem", typeof(ProjectItem))]
		public object[] Items { get; set; }

		[XmlAttribute]
		public string File { get; set; }

		[XmlAttribute]
		public bool ReplaceParameters { get; set; }
	}
}
