namespace Telerik.Windows.Controls.Map
{
    using System;
    using System.Collections;
    using System.Collections.Generic;

    /// <summary>
    /// Gives count, index and position access to a plain enumerable (optionally filtered). The
    /// items are read once and kept until <see cref="Invalidate"/>.
    /// </summary>
    internal class IndexedEnumerable
    {
        private readonly IEnumerable source;
        private readonly Predicate<object> filter;
        private List<object> items;

        public IndexedEnumerable(IEnumerable source, Predicate<object> filter)
        {
            this.source = source;
            this.filter = filter;
        }

        public int Count
        {
            get { return this.Items.Count; }
        }

        private List<object> Items
        {
            get
            {
                if (this.items == null)
                {
                    List<object> list = new List<object>();
                    if (this.source != null)
                    {
                        foreach (object item in this.source)
                        {
                            if (this.filter == null || this.filter(item))
                            {
                                list.Add(item);
                            }
                        }
                    }

                    this.items = list;
                }

                return this.items;
            }
        }

        public object this[int index]
        {
            get { return this.Items[index]; }
        }

        public int IndexOf(object item)
        {
            return this.Items.IndexOf(item);
        }

        /// <summary>Forgets the items read, so they are read again on the next access.</summary>
        public void Invalidate()
        {
            this.items = null;
        }
    }
}
