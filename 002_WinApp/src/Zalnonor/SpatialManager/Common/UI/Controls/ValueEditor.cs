using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.SpatialManager.Common.UI.Controls
{
    /// <summary>
    /// Edits one value for a field: a check box for a boolean field, a text box otherwise. Value is
    /// the entered value converted to the field's type (the text itself when it does not convert).
    /// </summary>
    public class ValueEditor : UserControl
    {
        private readonly TextBox text = new TextBox { Dock = DockStyle.Fill };
        private readonly CheckBox check = new CheckBox { Dock = DockStyle.Fill, Visible = false };
        private Field field;

        public ValueEditor()
        {
            this.Controls.Add(this.text);
            this.Controls.Add(this.check);
        }

        public Field Field
        {
            get
            {
                return this.field;
            }
            set
            {
                this.field = value;
                bool isBoolean = value != null && value.DataType == DataType.Boolean;
                this.check.Visible = isBoolean;
                this.text.Visible = !isBoolean;
            }
        }

        public object Value
        {
            get
            {
                if (this.check.Visible)
                {
                    return this.check.Checked;
                }
                object converted;
                return this.field != null && this.field.Validate(this.text.Text, out converted) == null ? converted : this.text.Text;
            }
            set
            {
                if (this.check.Visible)
                {
                    this.check.Checked = value is bool && (bool)value;
                }
                else
                {
                    this.text.Text = value == null ? string.Empty : value.ToString();
                }
            }
        }
    }
}
