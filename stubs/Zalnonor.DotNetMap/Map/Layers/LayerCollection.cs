// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the layers of a map.
using System;
using System.Collections.ObjectModel;

namespace Zalnonor.DotNetMap.Map.Layers
{
    /// <summary>The layers of a map, also found by id; raises Changed on every change.</summary>
    public class LayerCollection : Collection<Layer>
    {
        public event EventHandler Changed;

        /// <summary>The layer with the id, or null.</summary>
        public Layer this[Guid id]
        {
            get
            {
                foreach (Layer layer in this)
                {
                    if (layer.Id == id)
                    {
                        return layer;
                    }
                }
                return null;
            }
        }

        internal void OnChanged()
        {
            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void InsertItem(int index, Layer item)
        {
            base.InsertItem(index, item);
            if (item is RenderLayer layer)
            {
                layer.Owner = this;
            }
            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void RemoveItem(int index)
        {
            base.RemoveItem(index);
            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void SetItem(int index, Layer item)
        {
            base.SetItem(index, item);
            this.Changed?.Invoke(this, EventArgs.Empty);
        }

        protected override void ClearItems()
        {
            base.ClearItems();
            this.Changed?.Invoke(this, EventArgs.Empty);
        }
    }
}
