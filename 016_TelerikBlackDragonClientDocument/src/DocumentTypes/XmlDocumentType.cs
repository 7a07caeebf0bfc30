/*
 * Exports as an IDocumentType a code document type for XML-family files, supplying the identifier
 * "Xml", a colour code, an icon resource and the extensions .xml, .xsd and .plist, while opening
 * behaviour comes from CodeDocumentType.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Telerik.BlackDragon.Client.Documents.Types;
using Telerik.BlackDragon.Client.Project;

namespace Telerik.BlackDragon.Client.Documents.DocumentTypes
{
	[Export(typeof(IDocumentType))]
	public class XmlDocumentType : CodeDocumentType
	{
		public override string ColorCode
		{
			get { return "#e8e37d"; }
		}

		public override string ImageUri
		{
			get
			{
				return "/Telerik.BlackDragon.Client.Documents.Core;component/Resources/XmlDocument.png";
			}
		}

		public override IEnumerable<string> FileExtensions
		{
			get { yield return ".xml"; yield return ".xsd"; yield return ".plist"; }
		}

		public override string Identifier
		{
			get { return "Xml"; }
		}
	}
}
