using System.Xml.Serialization;

namespace Telerik.BlackDragon.Common.Templating.VisualStudio
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vstemplate/2005")]
    public class VSTemplateTemplateContentProjectItem : ITemplateProjectItem, ITemplateItem
    {
        private string subTypeField;
        private string customToolField;
        private string itemTypeField;
        private bool replaceParametersField;
        private bool replaceParametersFieldSpecified;
        private string targetFileNameField;
        private string valueField;

        public VSTemplateTemplateContentProjectItem()
        {
            this.OpenInEditor = true;
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        [System.ComponentModel.DefaultValueAttribute(true)]
        public bool OpenInEditor
        {
            get;
            set;
        }

        [XmlAttribute]
        public string SubType
        {
            get { return this.subTypeField; }
            set { this.subTypeField = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string CustomTool
        {
            get { return this.customToolField; }
            set { this.customToolField = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ItemType
        {
            get { return this.itemTypeField; }
            set { this.itemTypeField = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool ReplaceParameters
        {
            get { return this.replaceParametersField; }
            set { this.replaceParametersField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool ReplaceParametersSpecified
        {
            get { return replaceParametersFieldSpecified; }
            set { replaceParametersFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetFileName
        {
            get { return this.targetFileNameField; }
            set { this.targetFileNameField = value; }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }
    }
}
