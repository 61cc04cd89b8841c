/*
 * A dialog holding one checked list box of address-part names. The caller fills the list through
 * AvailableTypes, ticks a subset through PreselectedTypes, and reads the ticked names back from
 * SelectedTypes after the dialog closes. AvailableTypes has to be set first, because
 * PreselectedTypes only ticks items that are already in the list.
 */
using System.Collections.Generic;
using System.Windows.Forms;

namespace Zalnonor.SpatialManager.Common.UI.Forms.Geocoding.Reverse
{
    /// <summary>
    /// Picks which of a reverse geocoding provider's address parts are asked for.
    /// </summary>
    internal sealed class ProviderOptions : OptionsDialogBase
    {
        private readonly CheckedListBox types;

        internal ProviderOptions()
        {
            this.types = this.AddOption(new CheckedListBox { CheckOnClick = true, Height = 180 });
        }

        internal List<string> AvailableTypes
        {
            set
            {
                this.types.Items.Clear();
                foreach (string type in value)
                {
                    this.types.Items.Add(type);
                }
            }
        }

        internal List<string> PreselectedTypes
        {
            set
            {
                for (int i = 0; i < this.types.Items.Count; i++)
                {
                    // A null list unticks every item, and names in value that are not in the list
                    // are ignored. Each item is reset either way, so an earlier tick never
                    // survives.
                    this.types.SetItemChecked(i, value != null && value.Contains((string)this.types.Items[i]));
                }
            }
        }

        internal List<string> SelectedTypes
        {
            get
            {
                List<string> selected = new List<string>();
                // CheckedItems keeps list order, not the order of PreselectedTypes.
                foreach (string type in this.types.CheckedItems)
                {
                    selected.Add(type);
                }
                return selected;
            }
        }
    }
}
