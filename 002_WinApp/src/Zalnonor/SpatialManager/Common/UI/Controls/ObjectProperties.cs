/*
 * Lists the Title and the Info properties of one object in a two-column list view of name and
 * value, grouped by the next-to-last part of each key's path. Setting Information clears and
 * refills everything, so assigning the same object again refreshes the view.
 */
using System.Collections.Generic;
using System.Windows.Forms;
using Zalnonor.SpatialManager.Common.Information;

namespace Zalnonor.SpatialManager.Common.UI.Controls
{
    /// <summary>
    /// The properties dock of the main window: the Info of an object, one row per property, grouped by
    /// the section of its path (group | section | name).
    /// </summary>
    public class ObjectProperties : UserControl
    {
        private readonly Label title = new Label { Dock = DockStyle.Top, Height = 18 };
        private readonly ListView list = new ListView { Dock = DockStyle.Fill, View = View.Details, FullRowSelect = true, HeaderStyle = ColumnHeaderStyle.None };
        private IObjectInformation information;

        public ObjectProperties()
        {
            this.list.Columns.Add(string.Empty, 140);
            this.list.Columns.Add(string.Empty, 200);
            this.Controls.Add(this.list);
            // Added last so it docks first at the top, and the list fills the space under it.
            this.Controls.Add(this.title);
        }

        /// <summary>The object shown; setting it (again) reads its Title and Info anew.</summary>
        public IObjectInformation Information
        {
            get
            {
                return this.information;
            }
            set
            {
                this.information = value;
                this.list.BeginUpdate();
                this.list.Items.Clear();
                this.list.Groups.Clear();
                this.title.Text = value == null ? string.Empty : value.Title;
                Dictionary<string, PropertyElement> info = value == null ? null : value.Info;
                if (info != null)
                {
                    foreach (KeyValuePair<string, PropertyElement> property in info)
                    {
                        string[] path = property.Key.Split(new[] { PropertyElement.PropertyDelimiter }, System.StringSplitOptions.None);
                        // The part before the name is the group key: a key of three parts lands in
                        // the group of its middle part, and a key of one part lands in the group
                        // with an empty name.
                        string section = path.Length > 1 ? path[path.Length - 2] : string.Empty;
                        // The group is looked up by key and made once, so all properties of the
                        // same section share it.
                        ListViewGroup group = this.list.Groups[section] ?? this.list.Groups.Add(section, section);
                        this.list.Items.Add(new ListViewItem(new[] { path[path.Length - 1], property.Value.Value }, group));
                    }
                }
                this.list.EndUpdate();
            }
        }
    }
}
