using System.Windows;

namespace Telerik.Windows.Controls.CodeEditor.UI.Layers
{
    /// <summary>
    /// This is a base class for all layers that support UIElements pooling. 
    /// </summary>
    public abstract class PooledUILayer : UILayer
    {
        /// <summary>
        /// Holds released elements for reuse by GetElementFromPool.
        /// </summary>
        private readonly ObjectPool pool;

        /// <summary>
        /// Resets the properties of the pooled types.
        /// </summary>
        /// <param name="element">The element.</param>
        protected abstract void ResetPooledElementProperties(object element);


        /// <summary>
        /// Initializes a new instance of the <see cref="PooledUILayer"/> class.
        /// </summary>
        public PooledUILayer()
        {
            this.pool = new ObjectPool();
        }

        /// <summary>
        /// Determines weather the specified <paramref name="element"/> can be recycled.
        /// </summary>
        /// <param name="element">The element.</param>
        /// <returns><c>true</c> if this element can be recyled; <c>false</c> otherwise.</returns>
        protected virtual bool CanRecycle(object element)
        {
            return true;
        }

        /// <summary>
        /// Adds the element to pool.
        /// </summary>
        /// <param name="element">The element to recycle.</param>        
        protected void AddElementToPool(object element)
        {
            // Elements refused by CanRecycle are dropped without being reset.
            if (!this.CanRecycle(element))
            {
                return;
            }
            
            // The reset runs before pooling, so state the subclass clears does not carry over to
            // the element's next use.
            this.ResetPooledElementProperties(element);
            this.pool.ReleaseObject(element);
        }

        /// <summary>
        /// Gets a recycled element if possible; otherwise creates a new instance of the specified 
        /// <typeparam name="T"/> type.
        /// </summary>
        /// <typeparam name="T">The type.</typeparam>
        /// <returns></returns>
        protected T GetElementFromPool<T>() where T : class, new()
        {
            // The returned element is not attached to Container; the caller adds it.
            T t = this.pool.CreateObject<T>();

            return t;
        }

        /// <summary>
        /// Clears the <see cref="Container.Children"/> and all contained elements.
        /// </summary>
        public override void Clear()
        {
            // Iterates backwards so RemoveAt does not shift indices still to be visited. Each
            // child is pooled before it is removed.
            for (int i = this.Container.Children.Count - 1; i >= 0; i--)
            {
                UIElement element = this.Container.Children[i];
                this.AddElementToPool(element);
                this.Container.Children.RemoveAt(i);
            }
        }
    }
}
