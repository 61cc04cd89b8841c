// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): a combo box of a table's fields.
using System.Collections.ObjectModel;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.DotNetMap.UI.Forms
{
    /// <summary>
    /// Lists Field items (by name, or table.name with ShowTableName); with SelectAllEnabled an entry "*"
    /// heads the list and, chosen, stands for all the fields (AllSelected).
    /// </summary>
    public class FieldSelector : ComboBox
    {
        private const string AllEntry = "*";
        private bool selectAllEnabled;

        /// <summary>OnFormat, which shows a field by its name, runs only with formatting enabled.</summary>
        public FieldSelector()
        {
            this.FormattingEnabled = true;
        }

        public bool ShowTableName { get; set; }

        public bool HideContentWhenDisabled { get; set; }

        public Field SelectedField
        {
            get { return this.SelectedItem as Field; }
        }

        public bool AllSelected
        {
            get
            {
                return this.selectAllEnabled && this.SelectedIndex == 0;
            }
            set
            {
                if (value && this.selectAllEnabled)
                {
                    this.SelectedIndex = 0;
                }
            }
        }

        public bool SelectAllEnabled
        {
            get
            {
                return this.selectAllEnabled;
            }
            set
            {
                if (this.Items.Count > 0 && AllEntry.Equals(this.Items[0]))
                {
                    this.Items.RemoveAt(0);
                }
                if (value)
                {
                    this.Items.Insert(0, AllEntry);
                }
                this.selectAllEnabled = value;
                if (this.SelectedIndex < 0 && this.Items.Count > 0)
                {
                    this.SelectedIndex = 0;
                }
            }
        }

        /// <summary>Lists the fields (only those named in names, when given) and selects the first entry.</summary>
        public void SetFields(FieldList fields, ReadOnlyCollection<string> names)
        {
            this.BeginUpdate();
            this.Items.Clear();
            if (this.selectAllEnabled)
            {
                this.Items.Add(AllEntry);
            }
            foreach (Field field in fields)
            {
                if (names == null || names.Contains(field.Name))
                {
                    this.Items.Add(field);
                }
            }
            this.EndUpdate();
            this.SelectedIndex = this.Items.Count > 0 ? 0 : -1;
        }

        protected override void OnFormat(ListControlConvertEventArgs e)
        {
            Field field = e.ListItem as Field;
            if (field != null)
            {
                e.Value = this.ShowTableName && !string.IsNullOrEmpty(field.TableName) ? field.TableName + "." + field.Name : field.Name;
                return;
            }
            base.OnFormat(e);
        }
    }
}
