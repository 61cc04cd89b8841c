// Stand-in for the vendor's GIS library (Zalnonor.DotNetMap): the chooser of a spatial relation.
using System;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Filters.SpatialOperators;

namespace Zalnonor.DotNetMap.UI.Forms
{
    public class SpatialQuerySelector : UserControl
    {
        private readonly ComboBox operations = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };

        public SpatialQuerySelector()
        {
            foreach (SpatialOperation operation in Enum.GetValues(typeof(SpatialOperation)))
            {
                this.operations.Items.Add(operation);
            }
            this.operations.SelectedIndex = 0;
            this.Controls.Add(this.operations);
        }

        public SpatialOperation SelectedSpatialOperation
        {
            get { return (SpatialOperation)this.operations.SelectedItem; }
            set { this.operations.SelectedItem = value; }
        }
    }
}
