using System.Collections.Generic;
using Telerik.Windows.Documents.Code.Utilities;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// Represents a stack containing <see cref="UILayer"/> instances. Each <see cref="UILayer"/> has a name which must be unique for the stack instance.
    /// </summary>
    public class UILayerStack : ICollection<UILayer>
    {
        /// <summary>
        /// Name index kept beside the ordered list so lookups by name and duplicate checks avoid
        /// walking the list; every add and remove must update both.
        /// </summary>
        private readonly Dictionary<string, UILayer> nameToLayer;
        /// <summary>
        /// Holds the draw order; enumeration and UpdateUI follow this order from first to last.
        /// </summary>
        private readonly LinkedList<UILayer> uiLayerList;

        /// <summary>
        /// Gets the count of the items in the stack.
        /// </summary>
        public int Count
        {
            get
            {
                return uiLayerList.Count;
            }
        }

        /// <summary>
        /// Gets whether the stack is readonly (true) or not (false).
        /// </summary>
        public bool IsReadOnly
        {
            get
            {
                return ((ICollection<UILayer>)uiLayerList).IsReadOnly;
            }
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="UILayerStack"/> class.
        /// </summary>
        public UILayerStack()
        {
            this.nameToLayer = new Dictionary<string, UILayer>();
            this.uiLayerList = new LinkedList<UILayer>();
        }

        private void AddToDictionary(UILayer layer)
        {
            // Enforces the unique-name rule; a duplicate throws before the layer reaches the list,
            // so both collections stay in step.
            if (this.nameToLayer.ContainsKey(layer.Name))
            {
                throw new System.InvalidOperationException("UILayer with name " + layer.Name + " already exists.");
            }

            this.nameToLayer.Add(layer.Name, layer);
        }

        private void RemoveFromDictionary(UILayer layer)
        {
            this.nameToLayer.Remove(layer.Name);
        }

        /// <summary>
        /// Linear walk because the dictionary cannot give a position in the list; returns null when
        /// no layer has the name.
        /// </summary>
        private LinkedListNode<UILayer> GetNodeByName(string layerName)
        {
            LinkedListNode<UILayer> node = this.uiLayerList.First;
            while (node != null && node.Value.Name != layerName)
            {
                node = node.Next;
            }

            return node;
        }

        /// <summary>
        /// Updates the UI for each layer stored in the stack.
        /// </summary>
        public void UpdateUI()
        {
            // Visits layers in list order, so earlier layers are updated before later ones.
            foreach (var layer in this)
            {
                layer.UpdateUI();
            }
        }

        /// <summary>
        /// Updates the UI for each layer stored in the stack.
        /// </summary>
        /// <param name="updateContext">The <see cref="UIUpdateContext"/> which specifies the area of the documents visual view that has changed.</param>
        public void UpdateUI(UIUpdateContext updateContext)
        {
            foreach (var layer in this)
            {
                layer.UpdateUI(updateContext);
            }
        }

        /// <summary>
        /// Clears the layers' children.
        /// </summary>
        public void ClearLayersChildren()
        {
            foreach (var layer in this)
            {
                layer.Clear();
            }
        }

        /// <summary>
        /// Gets the layer with the specified name.
        /// </summary>
        /// <param name="layerName">The name of the layer that should be returned.</param>
        /// <returns>The layer with the specified name or null if the stack contains no such layer.</returns>
        public UILayer GetLayerByName(string layerName)
        {
            // Null or empty names throw rather than returning null.
            Guard.ThrowExceptionIfNullOrEmpty(layerName, "layerName");

            UILayer ret = null;
            if (this.nameToLayer.TryGetValue(layerName, out ret))
            {
                return ret;
            }

            return null;
        }

        /// <summary>
        /// Explicit interface member so plain collection adds append to the end, like AddLast; a
        /// duplicate name throws.
        /// </summary>
        void ICollection<UILayer>.Add(UILayer layer)
        {
            Guard.ThrowExceptionIfNull(layer, "layer");

            this.AddToDictionary(layer);
            this.uiLayerList.AddLast(layer);
        }

        /// <summary>
        /// Inserts a new layer before given layer. The operation is successful only if there is a layer with the specified name in
        /// the stack.
        /// </summary>
        /// <param name="presentedLayerName">The name of the layer that is already contained in the stack.</param>
        /// <param name="layer">The new layer that should be added before the layer with the specified name.</param>
        /// <returns>True is the operation is successful and the new layer is added in the stack. False otherwise.</returns>
        public bool AddBefore(string presentedLayerName, UILayer layer)
        {
            Guard.ThrowExceptionIfNullOrEmpty(presentedLayerName, "presentedLayerName");
            Guard.ThrowExceptionIfNull(layer, "layer");

            // When the named layer is absent, nothing is added and false is returned; the new
            // layer's name is not checked in that case.
            LinkedListNode<UILayer> node = this.GetNodeByName(presentedLayerName);
            if (node != null)
            {
                // Dictionary first, so a duplicate name throws before the list is changed.
                this.AddToDictionary(layer);
                this.uiLayerList.AddBefore(node, layer);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts a new layer after given layer. The operation is successful only if there is a layer with the specified name in
        /// the stack.
        /// </summary>
        /// <param name="presentedLayerName">The name of the layer that is already contained in the stack.</param>
        /// <param name="layer">The new layer that should be added after the layer with the specified name.</param>
        /// <returns>True is the operation is successful and the new layer is added in the stack. False otherwise.</returns>
        public bool AddAfter(string presentedLayerName, UILayer layer)
        {
            Guard.ThrowExceptionIfNullOrEmpty(presentedLayerName, "presentedLayerName");
            Guard.ThrowExceptionIfNull(layer, "layer");

            LinkedListNode<UILayer> node = this.GetNodeByName(presentedLayerName);
            if (node != null)
            {
                // Dictionary first, so a duplicate name throws before the list is changed.
                this.AddToDictionary(layer);
                this.uiLayerList.AddAfter(node, layer);

                return true;
            }

            return false;
        }

        /// <summary>
        /// Inserts a new layer as a first layer of the stack. The layer is always successfully inserted.
        /// </summary>
        /// <param name="layer">The new layer that should be added in the stack.</param>
        public void AddFirst(UILayer layer)
        {
            Guard.ThrowExceptionIfNull(layer, "layer");

            // A duplicate name throws here despite the summary saying insertion always succeeds.
            this.AddToDictionary(layer);
            this.uiLayerList.AddFirst(layer);
        }

        /// <summary>
        /// Inserts a new layer as a last layer of the stack. The layer is always successfully inserted.
        /// </summary>
        /// <param name="layer">The new layer that should be added in the stack.</param>
        public void AddLast(UILayer layer)
        {
            Guard.ThrowExceptionIfNull(layer, "layer");

            // A duplicate name throws here despite the summary saying insertion always succeeds.
            this.AddToDictionary(layer);
            this.uiLayerList.AddLast(layer);
        }

        /// <summary>
        /// Returns wether the stack contains the specified layer.
        /// </summary>
        /// <param name="layer">The layer that will be checked.</param>
        /// <returns>True if the stack contains the specified layer and false otherwise.</returns>
        public bool Contains(UILayer layer)
        {
            Guard.ThrowExceptionIfNull(layer, "layer");

            // Matches by name only, so a different instance with the same name counts as
            // contained.
            return this.Contains(layer.Name);
        }

        /// <summary>
        /// Returns whether the stack contains a layer with the specified name.
        /// </summary>
        /// <param name="layerName">The name of the layer that will be checked for existence in the stack.</param>
        /// <returns>True if the stack contains the specified layer and false otherwise.</returns>
        public bool Contains(string layerName)
        {
            Guard.ThrowExceptionIfNullOrEmpty(layerName, "layerName");

            return this.nameToLayer.ContainsKey(layerName);
        }

        /// <summary>
        /// Removes the specified layer from the stack.
        /// </summary>
        /// <param name="layer">The layer that will be checked for existence in the stack and if exists it will be removed.</param>
        /// <returns>True if the stack contained the specified layer and it is successfully removed and false otherwise.</returns>
        public bool Remove(UILayer layer)
        {
            Guard.ThrowExceptionIfNull(layer, "layer");

            // The name entry is removed whatever the list result is, so a different instance
            // sharing the name also drops the stored layer's dictionary entry.
            this.RemoveFromDictionary(layer);
            return this.uiLayerList.Remove(layer);
        }

        /// <summary>
        /// Removes the specified layer from the stack.
        /// </summary>
        /// <param name="layerName">The name of the layer that will be checked for existence in the stack and if exists it will be removed.</param>
        /// <returns>True if the stack contained the specified layer and it is successfully removed and false otherwise.</returns>
        public bool Remove(string layerName)
        {
            Guard.ThrowExceptionIfNullOrEmpty(layerName, "layerName");

            UILayer layer = null;
            // Short-circuits, so an unknown name returns false without touching either collection.
            return this.nameToLayer.TryGetValue(layerName, out layer) && this.Remove(layer);
        }

        /// <summary>
        /// Copies the layers of the stack to an array, starting at the specified index.
        /// </summary>
        /// <param name="array">The destination array.</param>
        /// <param name="arrayIndex">The index in the array at which copying begins.</param>
        public void CopyTo(UILayer[] array, int arrayIndex)
        {
            this.uiLayerList.CopyTo(array, arrayIndex);
        }

        /// <summary>
        /// Clears the layers contained in the stack.
        /// </summary>
        public void Clear()
        {
            // Both collections are cleared together to keep the name index matching the list.
            this.nameToLayer.Clear();
            this.uiLayerList.Clear();
        }

        /// <summary>
        /// Gets the enumerator to iterate through the layers in the stack.
        /// </summary>
        /// <returns>The enumerator to iterate through the layers in the stack.</returns>
        public IEnumerator<UILayer> GetEnumerator()
        {
            return this.uiLayerList.GetEnumerator();
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return ((System.Collections.IEnumerable)this.uiLayerList).GetEnumerator();
        }
    }
}
