// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): a list of tables (layers) by name, each with its fields.
using System.Collections.Generic;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.UI.Forms
{
    /// <summary>A combo box of name / field list pairs; SelectedItem is a KeyValuePair&lt;string, FieldList&gt;.</summary>
    public class FieldsGroupsByNameSelector : ComboBox
    {
        public FieldsGroupsByNameSelector()
        {
            this.DisplayMember = "Key";
        }

        /// <summary>Whether every group counts as chosen (no single one).</summary>
        public bool AllSelected { get; set; }

        public bool SelectAllEnabled { get; set; }

        public bool HideContentWhenDisabled { get; set; }

        /// <summary>Lists the groups and selects the one with the given name (else the first).</summary>
        public void LoadObjects(string selectedName, IEnumerable<KeyValuePair<string, FieldList>> groups)
        {
            this.BeginUpdate();
            this.Items.Clear();
            int selected = -1;
            foreach (KeyValuePair<string, FieldList> group in groups)
            {
                int index = this.Items.Add(group);
                if (selected < 0 && group.Key == selectedName)
                {
                    selected = index;
                }
            }
            this.EndUpdate();
            this.SelectedIndex = selected >= 0 ? selected : (this.Items.Count > 0 ? 0 : -1);
        }
    }
}
