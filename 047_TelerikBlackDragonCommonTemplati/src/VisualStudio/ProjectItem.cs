using System.Xml.Serialization;

namespace Telerik.BlackDragon.Common.Templating.VisualStudio
{
    [System.CodeDom.Compiler.GeneratedCodeAttribute("xsd", "4.0.30319.1")]
    [System.Diagnostics.DebuggerStepThroughAttribute()]
    [System.Xml.Serialization.XmlTypeAttribute(AnonymousType = true, Namespace = "http://schemas.microsoft.com/developer/vstemplate/2005")]
    [System.Xml.Serialization.XmlRootAttribute(Namespace = "http://schemas.microsoft.com/developer/vstemplate/2005", IsNullable = false)]
    public class ProjectItem : ITemplateProjectItem, ITemplateItem
    {
        private string targetFileNameField;
        private bool replaceParametersField;
        private bool replaceParametersFieldSpecified;
        private bool openInEditorField;
        private bool openInEditorFieldSpecified;
        private int openOrderField;
        private bool openOrderFieldSpecified;
        private bool openInWebBrowserField;
        private bool openInWebBrowserFieldSpecified;
        private bool openInHelpBrowserField;
        private bool openInHelpBrowserFieldSpecified;
        private string valueField;

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string ItemType { get; set; }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public string TargetFileName
        {
            get { return this.targetFileNameField; }
            set { this.targetFileNameField = value; }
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
            get { return this.replaceParametersFieldSpecified; }
            set { this.replaceParametersFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OpenInEditor
        {
            get { return this.openInEditorField; }
            set { this.openInEditorField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OpenInEditorSpecified
        {
            get { return this.openInEditorFieldSpecified; }
            set { this.openInEditorFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public int OpenOrder
        {
            get { return this.openOrderField; }
            set { this.openOrderField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OpenOrderSpecified
        {
            get { return this.openOrderFieldSpecified; }
            set { this.openOrderFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OpenInWebBrowser
        {
            get { return this.openInWebBrowserField; }
            set { this.openInWebBrowserField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OpenInWebBrowserSpecified
        {
            get { return this.openInWebBrowserFieldSpecified; }
            set { this.openInWebBrowserFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlAttributeAttribute()]
        public bool OpenInHelpBrowser
        {
            get { return this.openInHelpBrowserField; }
            set { this.openInHelpBrowserField = value; }
        }

        [System.Xml.Serialization.XmlIgnoreAttribute()]
        public bool OpenInHelpBrowserSpecified
        {
            get { return this.openInHelpBrowserFieldSpecified; }
            set { this.openInHelpBrowserFieldSpecified = value; }
        }

        [System.Xml.Serialization.XmlTextAttribute()]
        public string Value
        {
            get { return this.valueField; }
            set { this.valueField = value; }
        }
    }
}
