/*
 * Property object for hierarchy nodes with no backing file, visible to COM for the property
 * browser and automation. Every value is read live from the wrapped HierarchyNode. FolderName and
 * FileName both return its caption, and FullPath normalizes its moniker as a directory path.
 */
using System.ComponentModel;
using System.Runtime.InteropServices;
using Microsoft.VisualStudioTools;
using Microsoft.VisualStudioTools.Project;
using Telerik.BlackDragon.Client.Identifiers;

namespace Telerik.BlackDragon.Client.WelmelinProject
{
    [ComVisibleAttribute(true)]
    public class VirtualNodeProperties : NodeProperties
    {
        #region Properties
        [Description("FolderNameDescription")]
        [DisplayName("FolderName")]
        [Category("Misc")]
        public string FolderName
        {
            get
            {
                // Reads the caption at each call, so a changed caption shows up at once.
                return this.HierarchyNode.Caption;
            }
        }


        #region Browsable properties
        /// <summary>
        /// Returns the file name
        /// </summary>
        [Browsable(false)]
        [AutomationBrowsable(true)]
        public string FileName
        {
            // Hidden from the property grid by Browsable(false) yet reachable through automation;
            // gives the same caption as FolderName.
            get
            {
                return this.HierarchyNode.Caption;
            }
        }

        /// <summary>
        /// Returns the full path to the file.
        /// </summary>
        [Browsable(false)]
        [AutomationBrowsable(true)]
        public string FullPath
        {
            get
            {
                // GetMkDocument supplies the node's moniker, normalized here as a directory path.
                return CommonUtils.NormalizeDirectoryPath(this.HierarchyNode.GetMkDocument());
            }
        }
        #endregion
        #endregion

        #region ctor
        public VirtualNodeProperties(HierarchyNode node)
            : base(node)
        {
        }
        #endregion

        public override string GetClassName()
        {
            // Reports this type's name, VirtualNodeProperties, as the class name.
            return typeof(VirtualNodeProperties).Name;
        }
    }
}
