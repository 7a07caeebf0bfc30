using System;
using System.CodeDom.Compiler;
using System.Diagnostics;
using System.Xml.Schema;
using System.Xml.Serialization;
namespace Telerik.BlackDragon.Common.Templating.VisualStudio {
    /// <remarks/>
    [GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[XmlRootAttribute(Namespace="http://schemas.microsoft.com/developer/vstemplate/2005", IsNullable=false)]
	[DebuggerStepThroughAttribute]
	public class VSTemplate {
		
		private VSTemplateTemplateData templateDataField;
		private VSTemplateTemplateContent templateContentField;
		private string typeField;
		private string versionField;
		/// <remarks/>
		public VSTemplateTemplateData TemplateData {
			get {
				return this.templateDataField;
			}
			set {
				this.templateDataField = value;
			}
		}
		/// <remarks/>
		public VSTemplateTemplateContent TemplateContent {
			get {
				return this.templateContentField;
			}
			set {
				this.templateContentField = value;
			}
		}
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string Type {
			get {
				return this.typeField;
			}
			set {
				this.typeField = value;
			}
		}
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string Version {
			get {
				return this.versionField;
			}
			set {
				this.versionField = value;
			}
		}
	}

	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[DebuggerStepThroughAttribute]
	public class VSTemplateTemplateData {
		
		private NameDescriptionIcon nameField;
		private NameDescriptionIcon descriptionField;
		private NameDescriptionIcon iconField;
		private string previewImageField;
		private string projectTypeField;
		private string projectSubTypeField;
		private string templateIDField;
		private string templateGroupIDField;
		private string sortOrderField;
		private bool createNewFolderField;
		private bool createNewFolderFieldSpecified;
		private string defaultNameField;
		private bool provideDefaultNameField;
		private bool provideDefaultNameFieldSpecified;
		private bool promptForSaveOnCreationField;
		private bool promptForSaveOnCreationFieldSpecified;
		private bool enableLocationBrowseButtonField;
		private bool enableLocationBrowseButtonFieldSpecified;
		private bool enableEditOfLocationFieldField;
		private bool enableEditOfLocationFieldFieldSpecified;
		private bool hiddenField;
		private bool hiddenFieldSpecified;
		private string locationFieldMRUPrefixField;
		private string numberOfParentCategoriesToRollUpField;
		private object createInPlaceField;
		private object buildOnLoadField;
		private object showByDefaultField;
		private VSTemplateTemplateDataLocationField locationFieldField;
		private bool locationFieldFieldSpecified;
		private bool supportsMasterPageField;
		private bool supportsMasterPageFieldSpecified;
		private bool supportsCodeSeparationField;
		private bool supportsCodeSeparationFieldSpecified;
		private bool supportsLanguageDropDownField;
		private bool supportsLanguageDropDownFieldSpecified;
		private VSTemplateTemplateDataRequiredFrameworkVersion requiredFrameworkVersionField;
		private bool requiredFrameworkVersionFieldSpecified;
		private string frameworkVersionField;
		private VSTemplateTemplateDataMaxFrameworkVersion maxFrameworkVersionField;
		private bool maxFrameworkVersionFieldSpecified;
		private string customDataSignatureField;
        
        /// <remarks/>
        public NameDescriptionIcon Name
        {
            get { return this.nameField; }
            set { this.nameField = value; }
        }

        /// <remarks/>
        public NameDescriptionIcon Description
        {
            get { return this.descriptionField; }
            set { this.descriptionField = value; }
        }

        /// <remarks/>
        public NameDescriptionIcon Icon
        {
            get { return this.iconField; }
            set { this.iconField = value; }
        }

        /// <remarks/>
        public string PreviewImage
        {
            get { return this.previewImageField; }
            set { this.previewImageField = value; }
        }

        /// <remarks/>
        public string ProjectType
        {
            get { return this.projectTypeField; }
            set { this.projectTypeField = value; }
        }

        /// <remarks/>
        public string ProjectSubType
        {
            get { return this.projectSubTypeField; }
            set { this.projectSubTypeField = value; }
        }

        /// <remarks/>
        public string TemplateID
        {
            get { return this.templateIDField; }
            set { this.templateIDField = value; }
        }
        
        /// <remarks/>
        public string TemplateGroupID
        {
            get { return this.templateGroupIDField; }
            set { this.templateGroupIDField = value; }
        }

        /// <remarks/>
        [XmlElementAttribute(DataType="integer")]
        public string SortOrder {
			get {
				return this.sortOrderField;
			}
			set {
				this.sortOrderField = value;
			}
		}

        /// <remarks/>
        public bool CreateNewFolder
        {
            get { return this.createNewFolderField; }
            set { this.createNewFolderField = value; }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool CreateNewFolderSpecified
        {
            get { return this.createNewFolderFieldSpecified; }
            set { this.createNewFolderFieldSpecified = value; }
        }
        
        /// <remarks/>
        public string DefaultName
        {
            get { return this.defaultNameField; }
            set { this.defaultNameField = value; }
        }
        
        /// <remarks/>
        public bool ProvideDefaultName
        {
            get { return this.provideDefaultNameField; }
            set { this.provideDefaultNameField = value; }
        }
        
        /// <remarks/>
        [XmlIgnoreAttribute()]
        public bool ProvideDefaultNameSpecified
        {
            get { return this.provideDefaultNameFieldSpecified; }
            set { this.provideDefaultNameFieldSpecified = value; }
        }

        /// <remarks/>
        public bool PromptForSaveOnCreation {
			get {
				return this.promptForSaveOnCreationField;
			}
			set {
				this.promptForSaveOnCreationField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool PromptForSaveOnCreationSpecified {
			get {
				return this.promptForSaveOnCreationFieldSpecified;
			}
			set {
				this.promptForSaveOnCreationFieldSpecified = value;
			}
		}
		/// <remarks/>
		public bool EnableLocationBrowseButton {
			get {
				return this.enableLocationBrowseButtonField;
			}
			set {
				this.enableLocationBrowseButtonField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool EnableLocationBrowseButtonSpecified {
			get {
				return this.enableLocationBrowseButtonFieldSpecified;
			}
			set {
				this.enableLocationBrowseButtonFieldSpecified = value;
			}
		}
		/// <remarks/>
		public bool EnableEditOfLocationField {
			get {
				return this.enableEditOfLocationFieldField;
			}
			set {
				this.enableEditOfLocationFieldField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool EnableEditOfLocationFieldSpecified {
			get {
				return this.enableEditOfLocationFieldFieldSpecified;
			}
			set {
				this.enableEditOfLocationFieldFieldSpecified = value;
			}
		}
		/// <remarks/>
		public bool Hidden {
			get {
				return this.hiddenField;
			}
			set {
				this.hiddenField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool HiddenSpecified {
			get {
				return this.hiddenFieldSpecified;
			}
			set {
				this.hiddenFieldSpecified = value;
			}
		}
		/// <remarks/>
		public string LocationFieldMRUPrefix {
			get {
				return this.locationFieldMRUPrefixField;
			}
			set {
				this.locationFieldMRUPrefixField = value;
			}
		}
		/// <remarks/>
		[XmlElementAttribute(DataType="integer")]
		public string NumberOfParentCategoriesToRollUp {
			get {
				return this.numberOfParentCategoriesToRollUpField;
			}
			set {
				this.numberOfParentCategoriesToRollUpField = value;
			}
		}
		/// <remarks/>
		public object CreateInPlace {
			get {
				return this.createInPlaceField;
			}
			set {
				this.createInPlaceField = value;
			}
		}
		/// <remarks/>
		public object BuildOnLoad {
			get {
				return this.buildOnLoadField;
			}
			set {
				this.buildOnLoadField = value;
			}
		}
		/// <remarks/>
		public object ShowByDefault {
			get {
				return this.showByDefaultField;
			}
			set {
				this.showByDefaultField = value;
			}
		}
		/// <remarks/>
		public VSTemplateTemplateDataLocationField LocationField {
			get {
				return this.locationFieldField;
			}
			set {
				this.locationFieldField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool LocationFieldSpecified {
			get {
				return this.locationFieldFieldSpecified;
			}
			set {
				this.locationFieldFieldSpecified = value;
			}
		}
		/// <remarks/>
		public bool SupportsMasterPage {
			get {
				return this.supportsMasterPageField;
			}
			set {
				this.supportsMasterPageField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool SupportsMasterPageSpecified {
			get {
				return this.supportsMasterPageFieldSpecified;
			}
			set {
				this.supportsMasterPageFieldSpecified = value;
			}
		}
		/// <remarks/>
		public bool SupportsCodeSeparation {
			get {
				return this.supportsCodeSeparationField;
			}
			set {
				this.supportsCodeSeparationField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool SupportsCodeSeparationSpecified {
			get {
				return this.supportsCodeSeparationFieldSpecified;
			}
			set {
				this.supportsCodeSeparationFieldSpecified = value;
			}
		}
		/// <remarks/>
		public bool SupportsLanguageDropDown {
			get {
				return this.supportsLanguageDropDownField;
			}
			set {
				this.supportsLanguageDropDownField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool SupportsLanguageDropDownSpecified {
			get {
				return this.supportsLanguageDropDownFieldSpecified;
			}
			set {
				this.supportsLanguageDropDownFieldSpecified = value;
			}
		}
		/// <remarks/>
		public VSTemplateTemplateDataRequiredFrameworkVersion RequiredFrameworkVersion {
			get {
				return this.requiredFrameworkVersionField;
			}
			set {
				this.requiredFrameworkVersionField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool RequiredFrameworkVersionSpecified {
			get {
				return this.requiredFrameworkVersionFieldSpecified;
			}
			set {
				this.requiredFrameworkVersionFieldSpecified = value;
			}
		}
		/// <remarks/>
		public string FrameworkVersion {
			get {
				return this.frameworkVersionField;
			}
			set {
				this.frameworkVersionField = value;
			}
		}
		/// <remarks/>
		public VSTemplateTemplateDataMaxFrameworkVersion MaxFrameworkVersion {
			get {
				return this.maxFrameworkVersionField;
			}
			set {
				this.maxFrameworkVersionField = value;
			}
		}
		/// <remarks/>
		[XmlIgnoreAttribute()]
		public bool MaxFrameworkVersionSpecified {
			get {
				return this.maxFrameworkVersionFieldSpecified;
			}
			set {
				this.maxFrameworkVersionFieldSpecified = value;
			}
		}
		/// <remarks/>
		public string CustomDataSignature {
			get {
				return this.customDataSignatureField;
			}
			set {
				this.customDataSignatureField = value;
			}
		}
	}
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	public enum VSTemplateTemplateDataLocationField {
		
		/// <remarks/>
		Enabled,
		
		/// <remarks/>
		Disabled,
		
		/// <remarks/>
		Hidden,
	}
	
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	public enum VSTemplateTemplateDataRequiredFrameworkVersion {
		
		/// <remarks/>
		[XmlEnumAttribute("2.0")]
		Item20,
		
		/// <remarks/>
		[XmlEnumAttribute("3.0")]
		Item30,
		
		/// <remarks/>
		[XmlEnumAttribute("3.5")]
		Item35,
		
		/// <remarks/>
		[XmlEnumAttribute("4.0")]
		Item40,
	}
	
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	public enum VSTemplateTemplateDataMaxFrameworkVersion {
		
		/// <remarks/>
		[XmlEnumAttribute("2.0")]
		Item20,
		
		/// <remarks/>
		[XmlEnumAttribute("3.0")]
		Item30,
		
		/// <remarks/>
		[XmlEnumAttribute("3.5")]
		Item35,
		
		/// <remarks/>
		[XmlEnumAttribute("4.0")]
		Item40,
	}

	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[XmlTypeAttribute(Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	public class NameDescriptionIcon {
		
		private string packageField;
		private string idField;
		private string valueField;
		
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string Package {
			get {
				return this.packageField;
			}
			set {
				this.packageField = value;
			}
		}
		
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string ID {
			get {
				return this.idField;
			}
			set {
				this.idField = value;
			}
		}
		
		/// <remarks/>
		[XmlTextAttribute()]
		public string Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}

	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[DebuggerStepThroughAttribute()]
	public class VSTemplateTemplateContent {
		
		private object[] itemsField;
		private VSTemplateTemplateContentCustomParameter[] customParametersField;
		/// <remarks/>
		[XmlElementAttribute("ProjectItem", typeof(VSTemplateTemplateContentProjectItem))]
		[XmlElementAttribute("References", typeof(VSTemplateTemplateContentReferences))]
		[XmlElementAttribute("Project", typeof(VSTemplateTemplateContentProject))]
		[XmlElementAttribute("ProjectCollection", typeof(VSTemplateTemplateContentProjectCollection))]
		public object[] Items {
			get {
				return this.itemsField;
			}
			set {
				this.itemsField = value;
			}
		}
		/// <remarks/>
		[XmlArrayItemAttribute("CustomParameter", IsNullable=false)]
		public VSTemplateTemplateContentCustomParameter[] CustomParameters {
			get {
				return this.customParametersField;
			}
			set {
				this.customParametersField = value;
			}
		}
	}

	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[XmlRootAttribute(Namespace="http://schemas.microsoft.com/developer/vstemplate/2005", IsNullable=false)]
	public class Folder {
		
		private object[] itemsField;
		private string nameField;
		private string targetFolderNameField;
		/// <remarks/>
		[XmlElementAttribute("Folder", typeof(Folder))]
		[XmlElementAttribute("ProjectItem", typeof(ProjectItem))]
		public object[] Items {
			get {
				return this.itemsField;
			}
			set {
				this.itemsField = value;
			}
		}
		
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}
		
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string TargetFolderName {
			get {
				return this.targetFolderNameField;
			}
			set {
				this.targetFolderNameField = value;
			}
		}
	}

	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[DebuggerStepThroughAttribute()]
	public class VSTemplateTemplateContentProjectCollection {
		
		private object[] itemsField;
		/// <remarks/>
		[XmlElementAttribute("SolutionFolder", typeof(SolutionFolder))]
		[XmlElementAttribute("ProjectTemplateLink", typeof(ProjectTemplateLink))]
		public object[] Items {
			get {
				return this.itemsField;
			}
			set {
				this.itemsField = value;
			}
		}
	}
	
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[DebuggerStepThroughAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[XmlRootAttribute(Namespace="http://schemas.microsoft.com/developer/vstemplate/2005", IsNullable=false)]
	public class ProjectTemplateLink {
		
		private string projectNameField;
		private string valueField;
		
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string ProjectName {
			get {
				return this.projectNameField;
			}
			set {
				this.projectNameField = value;
			}
		}
		
		/// <remarks/>
		[XmlTextAttribute()]
		public string Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}

	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[DebuggerStepThroughAttribute()]
	[XmlRootAttribute(Namespace="http://schemas.microsoft.com/developer/vstemplate/2005", IsNullable=false)]
	public class SolutionFolder {
		
		private object[] itemsField;
		private string nameField;
		/// <remarks/>
		[XmlElementAttribute("ProjectTemplateLink", typeof(ProjectTemplateLink))]
		[XmlElementAttribute("SolutionFolder", typeof(SolutionFolder))]
		public object[] Items {
			get {
				return this.itemsField;
			}
			set {
				this.itemsField = value;
			}
		}
		
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}
	}
	
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[DebuggerStepThroughAttribute()]
	public class VSTemplateTemplateContentReferences {
		
		private VSTemplateTemplateContentReferencesReference referenceField;
		/// <remarks/>
		public VSTemplateTemplateContentReferencesReference Reference {
			get {
				return this.referenceField;
			}
			set {
				this.referenceField = value;
			}
		}
	}
	
	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[DebuggerStepThroughAttribute()]
	public class VSTemplateTemplateContentReferencesReference {
		
		private string assemblyField;
		/// <remarks/>
		public string Assembly {
			get {
				return this.assemblyField;
			}
			set {
				this.assemblyField = value;
			}
		}
	}

	/// <remarks/>
	[GeneratedCodeAttribute("xsd", "4.0.30319.1")]
	[SerializableAttribute()]
	[XmlTypeAttribute(AnonymousType=true, Namespace="http://schemas.microsoft.com/developer/vstemplate/2005")]
	[DebuggerStepThroughAttribute()]
	public class VSTemplateTemplateContentCustomParameter {
		
		private string nameField;
		private string valueField;
		
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string Name {
			get {
				return this.nameField;
			}
			set {
				this.nameField = value;
			}
		}
		
		/// <remarks/>
		[XmlAttributeAttribute()]
		public string Value {
			get {
				return this.valueField;
			}
			set {
				this.valueField = value;
			}
		}
	}
}
