/*
 * Orders items so that each item's ItemsAfter and ItemsBefore constraints hold, and otherwise
 * keeps them close to their input order. Order checks its argument and then does all the work at
 * once: BuildGraphData turns the items into Node objects joined by mirrored edge lists, and
 * TopologicalSort repeatedly emits the free node with the lowest input index, forcing one node
 * free when a cycle leaves none. Identifiers are matched upper-cased, and references to
 * identifiers that are not among the items are dropped. The input sequence is enumerated twice, so
 * it must yield the same items each time.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Telerik.BlackDragon.Client.Collections;

namespace Telerik.BlackDragon.Client.ComponentModel
{
	public static class Orderer<T>
		where T : IOrderable
	{
		/// <summary>
		/// The argument check happens at call time because this method is not an iterator, and the
		/// returned sequence is an already built list.
		/// </summary>
		public static IEnumerable<T> Order(IEnumerable<T> itemsToOrder)
		{
			if (itemsToOrder == null)
			{
				throw new ArgumentNullException("itemsToOrder");
			}

			return OrderCore(itemsToOrder);
		}

		private static IEnumerable<T> OrderCore(IEnumerable<T> itemsToOrder)
		{
			IEnumerable<Node> graph = BuildGraphData(itemsToOrder);
			return TopologicalSort(graph);
		}

		private static IEnumerable<Node> BuildGraphData(IEnumerable<T> itemsToOrder)
		{
			// Collected before any node is built, so a reference to an item that appears later in
			// the sequence is still recognised; a reference that is not in this set is ignored.
			HashSet<string> availableItemIdentifiers = GetAvailableItemIdentifiers(itemsToOrder);

			// Maps an upper-cased identifier to its node. Unnamed items are not added here, so no
			// other item can reference them.
			Dictionary<string, Node> namedNodes = new Dictionary<string, Node>();
			List<Node> graph = new List<Node>();

			// Input position of each item placed in the graph, used later as the tie-breaker;
			// skipped items don't advance it.
			int currentIndex = 0;
			string itemIdentifier;
			IEnumerable<string> comesBeforeItem, comesAfterItem;
			foreach (T item in itemsToOrder)
			{
				if (!TryGetNodeDetails(item, out itemIdentifier, out comesBeforeItem, out comesAfterItem))
				{
					continue;
				}

				Node node;

				// The node may already exist as an itemless placeholder, created when an earlier
				// item referenced this identifier; it is filled in here rather than duplicated.
				if (itemIdentifier.Length != 0 && namedNodes.TryGetValue(itemIdentifier, out node))
				{
					// A node that already has an Item was filled by another item whose identifier
					// differs only by case; this later item is skipped and is left out of the
					// result.
					bool isNodePresentInGraph = node.Item != null;
					if (!isNodePresentInGraph)
					{
						node.Item = item;
						node.OriginalIndex = currentIndex++;

						var parameters = new UpdateReferencesParameters(comesBeforeItem, graph, namedNodes, node, comesAfterItem, availableItemIdentifiers);
						UpdateReferences(parameters);
					}
					
					continue;
				}

				node = new Node(itemIdentifier);
				graph.Add(node);
				
				if (itemIdentifier.Length != 0)
				{
					namedNodes.Add(itemIdentifier, node);
				}

				node.Item = item;
				node.OriginalIndex = currentIndex++;

				{
					var parameters = new UpdateReferencesParameters(comesBeforeItem, graph, namedNodes, node, comesAfterItem, availableItemIdentifiers);
					UpdateReferences(parameters);
				}
			}

			return graph;
		}

		/// <summary>
		/// Throws when an identifier is seen twice. The comparison is case-sensitive, so "a" and
		/// "A" both pass this check.
		/// </summary>
		private static HashSet<string> GetAvailableItemIdentifiers(IEnumerable<T> itemsToOrder)
		{
			var availableItemIdentifiers = new HashSet<string>();
			foreach (var item in itemsToOrder)
			{
				if (availableItemIdentifiers.Contains(item.Identifier))
				{
					throw new InvalidOperationException("No repeatable item identifiers are allowed");
				}

				availableItemIdentifiers.Add(item.Identifier);
			}

			return availableItemIdentifiers;
		}

		private static void UpdateReferences(UpdateReferencesParameters updateReferencesParameters)
		{
			UpdateReferencesForBeforeItem(updateReferencesParameters);

			UpdateReferencesForAfterItem(updateReferencesParameters);
		}

		/// <summary>
		/// Only identifiers present among the items, compared in their original case, create edges;
		/// each one is upper-cased before the node lookup.
		/// </summary>
		private static void UpdateReferencesForAfterItem(UpdateReferencesParameters updateReferencesForAfterItemParameters)
		{
			if (updateReferencesForAfterItemParameters.ComesAfterItem == null)
			{
				return;
			}

			foreach (var nodeIdentifier in updateReferencesForAfterItemParameters.ComesAfterItem)
			{
				if (nodeIdentifier != null && updateReferencesForAfterItemParameters.AvailableItemIdentifiers.Contains(nodeIdentifier))
				{
					UpdateReferenceToEarlierNode(updateReferencesForAfterItemParameters, nodeIdentifier.ToUpperInvariant());
				}
			}
		}

		private static void UpdateReferencesForBeforeItem(UpdateReferencesParameters updateReferencesForBeforeItemParameters)
		{
			if (updateReferencesForBeforeItemParameters.ComesBeforeItem == null)
			{
				return;
			}

			foreach (var nodeIdentifier in updateReferencesForBeforeItemParameters.ComesBeforeItem)
			{
				if (nodeIdentifier != null && updateReferencesForBeforeItemParameters.AvailableItemIdentifiers.Contains(nodeIdentifier))
				{
					UpdateReferenceToLaterNode(updateReferencesForBeforeItemParameters, nodeIdentifier.ToUpperInvariant());
				}
			}
		}

		/// <summary>
		/// Adds the edge "referenced before Node" to both ends: Node goes into
		/// referenced.ComesBeforeNodes and referenced goes into Node.ComesAfterNodes. If the
		/// referenced item hasn't been visited yet, an itemless placeholder is registered so that
		/// its later visit fills it in.
		/// </summary>
		private static void UpdateReferenceToEarlierNode(UpdateReferencesParameters updateReferencesParameters, string identifierOfNodeThatTheNewOneComesAfter)
		{
			Node referencedNode;
			if (updateReferencesParameters.NamedNodes.TryGetValue(identifierOfNodeThatTheNewOneComesAfter, out referencedNode))
			{
				// Each edge is stored at most once in each list, because RemoveNodeFromList
				// removes a single entry and an empty ComesAfterNodes marks a node as free.
				bool nodeIsAlreadyReferenced = referencedNode.ComesBeforeNodes.Any(node => node == updateReferencesParameters.Node);
				if (!nodeIsAlreadyReferenced)
				{
					referencedNode.ComesBeforeNodes.Add(updateReferencesParameters.Node);
				}
			}
			else
			{
				referencedNode = new Node(identifierOfNodeThatTheNewOneComesAfter);
				referencedNode.ComesBeforeNodes.Add(updateReferencesParameters.Node);
				updateReferencesParameters.Graph.Add(referencedNode);
				updateReferencesParameters.NamedNodes.Add(referencedNode.Identifier, referencedNode);
			}

			bool referenceAlreadyExists = updateReferencesParameters.Node.ComesAfterNodes.Any(node => node == referencedNode);
			if (!referenceAlreadyExists)
			{
				updateReferencesParameters.Node.ComesAfterNodes.Add(referencedNode);
			}
		}

		/// <summary>
		/// Same as UpdateReferenceToEarlierNode with the direction reversed: here Node must precede
		/// the referenced node.
		/// </summary>
		private static void UpdateReferenceToLaterNode(UpdateReferencesParameters updateReferencesParameters, string identifierOfNodeThatTheNewOneComesBefore)
		{
			Node referencedNode;
			if (updateReferencesParameters.NamedNodes.TryGetValue(identifierOfNodeThatTheNewOneComesBefore, out referencedNode))
			{
				bool nodeIsAlreadyReferenced = referencedNode.ComesAfterNodes.Any(node => node == updateReferencesParameters.Node);
				if (!nodeIsAlreadyReferenced)
				{
					referencedNode.ComesAfterNodes.Add(updateReferencesParameters.Node);
				}
			}
			else
			{
				referencedNode = new Node(identifierOfNodeThatTheNewOneComesBefore);
				referencedNode.ComesAfterNodes.Add(updateReferencesParameters.Node);
				updateReferencesParameters.Graph.Add(referencedNode);
				updateReferencesParameters.NamedNodes.Add(referencedNode.Identifier, referencedNode);
			}

			bool referenceAlreadyExists = updateReferencesParameters.Node.ComesBeforeNodes.Any(node => node == referencedNode);
			if (!referenceAlreadyExists)
			{
				updateReferencesParameters.Node.ComesBeforeNodes.Add(referencedNode);
			}
		}

		/// <summary>
		/// Bundles the per-item inputs of UpdateReferences; Graph and NamedNodes are the shared
		/// state that BuildGraphData keeps changing.
		/// </summary>
		private class UpdateReferencesParameters
		{
			private readonly IEnumerable<string> comesBeforeItem;
			private readonly ICollection<Node> graph;
			private readonly IDictionary<string, Node> namedNodes;
			private readonly Node node;
			private readonly IEnumerable<string> comesAfterItem;
			private readonly ISet<string> availableItemIdentifiers;

			public IEnumerable<string> ComesBeforeItem
			{
				get
				{
					return comesBeforeItem;
				}
			}

			public ICollection<Node> Graph
			{
				get
				{
					return graph;
				}
			}

			public IDictionary<string, Node> NamedNodes
			{
				get
				{
					return namedNodes;
				}
			}

			public Node Node
			{
				get
				{
					return node;
				}
			}

			public IEnumerable<string> ComesAfterItem
			{
				get
				{
					return comesAfterItem;
				}
			}

			public ISet<string> AvailableItemIdentifiers
			{
				get
				{
					return availableItemIdentifiers;
				}
			}

			public UpdateReferencesParameters(IEnumerable<string> comesBeforeItem, ICollection<Node> graph, IDictionary<string, Node> namedNodes, Node node, IEnumerable<string> comesAfterItem, ISet<string> availableItemIdentifiers)
			{
				this.comesBeforeItem = comesBeforeItem;
				this.graph = graph;
				this.namedNodes = namedNodes;
				this.node = node;
				this.comesAfterItem = comesAfterItem;
				this.availableItemIdentifiers = availableItemIdentifiers;
			}
		}

		/// <summary>
		/// Vertex of the graph. Item stays unset on a placeholder until the matching item is
		/// visited, and a node that never gets an Item is sorted but not emitted.
		/// </summary>
		private class Node
		{
			private IList<Node> comesAfterNodes;
			private IList<Node> comesBeforeNodes;
			private readonly string identifier;

			public string Identifier
			{
				get
				{
					return this.identifier;
				}
			}

			public T Item
			{
				get;
				set;
			}

			internal int OriginalIndex
			{
				get;
				set;
			}

			/// <summary>
			/// Nodes that must follow this one, i.e. outgoing edges. Its backing field is
			/// comesAfterNodes, and both lists are created on first access.
			/// </summary>
			internal IList<Node> ComesBeforeNodes
			{
				get
				{
					if (this.comesAfterNodes == null)
					{
						this.comesAfterNodes = new List<Node>();
					}

					return this.comesAfterNodes;
				}
			}

			/// <summary>
			/// Nodes that must precede this one, i.e. incoming edges; the node is ready to emit
			/// once this list is empty.
			/// </summary>
			internal IList<Node> ComesAfterNodes
			{
				get
				{
					if (this.comesBeforeNodes == null)
					{
						this.comesBeforeNodes = new List<Node>();
					}

					return this.comesBeforeNodes;
				}
			}

			public Node(string identifier)
			{
				this.identifier = identifier;
			}
		}

		/// <summary>
		/// A null Identifier becomes the empty name, which marks the item as unnamed.
		/// </summary>
		private static bool TryGetNodeDetails(T item, out string name, out IEnumerable<string> comesBeforeItem, out IEnumerable<string> comesAfterItem)
		{
			name = string.Empty;
			comesBeforeItem = null;
			comesAfterItem = null;

			if (item == null)
			{
				return false;
			}
			if (item.Identifier != null)
			{
				name = item.Identifier.ToUpperInvariant();
			}

			comesBeforeItem = item.ItemsBefore;
			comesAfterItem = item.ItemsAfter;

			return true;
		}

		/// <summary>
		/// Kahn's topological sort, with the free nodes kept in a set ordered by OriginalIndex so
		/// that the earliest free input is emitted first. Example: A(0) with ItemsAfter C, B(1),
		/// C(2); the roots start as B and C, B is emitted, then C, and removing C frees A, giving
		/// B, C, A.
		/// </summary>
		private static IEnumerable<T> TopologicalSort(IEnumerable<Node> graphItems)
		{
			List<Node> graph = new List<Node>(graphItems);
			var roots = new SortedSet<Node>(graph.Where(node => !node.ComesAfterNodes.Any()), ComparerHelper<Node>.Create((a, b) => a.OriginalIndex.CompareTo(b.OriginalIndex)));

			List<T> result = new List<T>();

			while (graph.Count > 0)
			{
				Node root;
				// No free node while nodes remain means that the rest contain a cycle, so one node
				// is freed by dropping its incoming edges.
				if (roots.Count == 0)
				{
					root = BreakCircularReference(graph);
				}
				else
				{
					root = roots.First();
					roots.Remove(root);
				}

				if (root.Item != null)
				{
					result.Add(root.Item);
				}

				// The outgoing edges are removed before the node leaves the graph, so its
				// successors can join roots and be picked in the next pass.
				RemoveIncomingEdgesFromChildNodes(root, roots);
				graph.Remove(root);
			}

			return result;
		}

		/// <summary>
		/// Removes root from each successor's predecessor list; a successor left with no
		/// predecessors is added to roots.
		/// </summary>
		private static void RemoveIncomingEdgesFromChildNodes(Node root, ICollection<Node> roots)
		{
			foreach (var child in root.ComesBeforeNodes)
			{
				RemoveNodeFromList(child.ComesAfterNodes, root);

				if (child.ComesAfterNodes.Count == 0)
				{
					roots.Add(child);
				}
			}
		}

		/// <summary>
		/// Removes the first entry that matches by reference. A missing entry means the mirrored
		/// lists disagree, and the method throws.
		/// </summary>
		private static void RemoveNodeFromList(IList<Node> nodes, Node nodeToRemove)
		{
			int indexOfNodeToRemove = -1;
			for (int i = 0; i < nodes.Count; i++)
			{
				if (nodeToRemove == nodes[i])
				{
					indexOfNodeToRemove = i;
					break;
				}
			}

			if (indexOfNodeToRemove < 0)
			{
				throw new InvalidOperationException("Bug in orderer implementation found: node references are broken");
			}

			nodes.RemoveAt(indexOfNodeToRemove);
		}

		/// <summary>
		/// Picks the node with the fewest predecessors, ties going to the lowest OriginalIndex, and
		/// cuts all of its incoming edges. Example: A(0) after B and B(1) after A each have one
		/// predecessor, so A is freed and emitted first, and then B.
		/// </summary>
		private static Node BreakCircularReference(ICollection<Node> graph)
		{
			Node nodeWithLeastNodesBefore = null;
			foreach (Node node in graph)
			{
				if (nodeWithLeastNodesBefore == null || 
					node.ComesAfterNodes.Count < nodeWithLeastNodesBefore.ComesAfterNodes.Count ||
					(node.ComesAfterNodes.Count == nodeWithLeastNodesBefore.ComesAfterNodes.Count && node.OriginalIndex < nodeWithLeastNodesBefore.OriginalIndex))
				{
					nodeWithLeastNodesBefore = node;
				}
			}

			// The predecessors' ComesBeforeNodes lists are cleaned first, so the mirrored lists
			// still agree when this node's own list is cleared.
			foreach (Node referencingNode in nodeWithLeastNodesBefore.ComesAfterNodes)
			{
				RemoveNodeFromList(referencingNode.ComesBeforeNodes, nodeWithLeastNodesBefore);
			}

			nodeWithLeastNodesBefore.ComesAfterNodes.Clear();

			return nodeWithLeastNodesBefore;
		}
	}
}
