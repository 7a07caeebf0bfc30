/*
 * Adapts a HierarchyNode to IHierarchyHelper, wrapping parents and children on demand and
 * resolving a node to a URI. Virtual folders report their Url, and other nodes report the full
 * path of their project item. Checks for adding an item are delegated to the node's project
 * manager.
 */
namespace Telerik.BlackDragon.Client.WelmelinProject.Helpers
{
	using System.Collections.Generic;
	using System.Linq;
	using Microsoft.VisualStudioTools.Project;
	using Telerik.BlackDragon.Common.Helpers;

	public class HierarchyNodeHierarchyHelper : IHierarchyHelper
	{
		private readonly HierarchyNode innerHierarchy;

		public IHierarchyHelper Parent
		{
			get
			{
				// A new wrapper is built on every read; nothing is cached.
				return new HierarchyNodeHierarchyHelper(this.innerHierarchy.Parent);
			}
		}

		public IEnumerable<IHierarchyHelper> Children
		{
			get { return this.innerHierarchy.AllChildren.Select(child => new HierarchyNodeHierarchyHelper(child)); }
		}

		public bool IsVirtual
		{
			get { return this.innerHierarchy is VirtualFolderNode; }
		}

		public HierarchyNodeHierarchyHelper(HierarchyNode innerHierarchy)
		{
			this.innerHierarchy = innerHierarchy;
		}

		public string GetUri()
		{
			if (this.IsVirtual)
			{
				return this.innerHierarchy.Url;
			}

			return this.innerHierarchy.ItemNode.GetFullPathForElement();
		}

		public AddItemResult ValidateAddingUriToHierarchy(string newUri)
		{
			string errorId;
			string errorMessage;
			var success = this.innerHierarchy.ProjectMgr.ValidateAddingChild(newUri, out errorMessage, out errorId);

			if (!success)
			{
				// The failure result carries the project manager's error id and message unchanged.
				return new AddItemResult(errorId, errorMessage);
			}

			return AddItemResult.Success;
		}
	}
}
