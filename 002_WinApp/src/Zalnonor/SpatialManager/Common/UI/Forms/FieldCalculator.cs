/*
 * Builds an expression for the field calculator from the tables the host supplies, and gets data
 * from the host only through events: FieldValuesRequested fills the values list of the chosen
 * field, and PreviewTableRequested supplies features for the preview. Tables, SourceTable and
 * TargetTable can be set in any order, because the table names are kept and selected again when
 * Tables is set. Choosing a source table lists its fields, choosing a field asks for its values,
 * and double-clicks insert either at the caret of the expression box. After OK the host reads
 * ExpressionLiteral, TargetField and ApplyToSelection.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Expressions;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.DotNetMap.UI.Forms.ExpressionEditor;
using Zalnonor.SpatialManager.Common.UI.Controls;

namespace Zalnonor.SpatialManager.Common.UI.Forms
{
    /// <summary>
    /// The field calculator dialog: an expression over the fields of the source table, the target
    /// table and field (a field not in the table is made with the chosen type), and whether only the
    /// selection is computed. Double-clicking a field or one of its values (asked from the host)
    /// adds it to the expression; the preview evaluates it on the first features the host gives.
    /// </summary>
    public class FieldCalculator : Form
    {
        /// <summary>
        /// How many features the preview asks the host for; every feature given back is evaluated.
        /// </summary>
        private const int PreviewCount = 5;
        private readonly AppHeader header = new AppHeader { Dock = DockStyle.Top, Height = 50 };
        private readonly ComboBox sourceTable = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly ListBox fields = new ListBox { Dock = DockStyle.Top, Height = 80, DisplayMember = "Name" };
        private readonly ListBox values = new ListBox { Dock = DockStyle.Top, Height = 60 };
        private readonly TextBox expression = new TextBox { Dock = DockStyle.Top, Multiline = true, Height = 50 };
        private readonly ComboBox targetTable = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top };
        private readonly ComboBox targetField = new ComboBox { Dock = DockStyle.Top };
        /// <summary>
        /// Lists every DataType value; the selected one is the type of a new target field.
        /// </summary>
        private readonly ComboBox newFieldType = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top, DataSource = Enum.GetValues(typeof(DataType)) };
        private readonly CheckBox applyToSelection = new CheckBox { Dock = DockStyle.Top, Enabled = false };
        private readonly Button preview = new Button { Dock = DockStyle.Top, Name = "previewButton" };
        private readonly ListBox previewValues = new ListBox { Dock = DockStyle.Top, Height = 70 };
        private SortedDictionary<string, FieldList> tables = new SortedDictionary<string, FieldList>();
        /// <summary>
        /// The last names asked for through SourceTable and TargetTable, which the Tables setter
        /// selects again once the combos hold the names.
        /// </summary>
        private string pendingSource;
        private string pendingTarget;

        public FieldCalculator()
        {
            Button okButton = new Button { DialogResult = DialogResult.OK, Dock = DockStyle.Bottom, Name = "okButton" };
            Button cancelButton = new Button { DialogResult = DialogResult.Cancel, Dock = DockStyle.Bottom, Name = "cancelButton" };
            Control[] top = { this.header, this.sourceTable, this.fields, this.values, this.expression, this.targetTable, this.targetField, this.newFieldType, this.applyToSelection, this.preview, this.previewValues };
            // Added from last to first because docked controls are laid out from the last added;
            // this stacks them top-down as listed, header first.
            for (int i = top.Length - 1; i >= 0; i--)
            {
                this.Controls.Add(top[i]);
            }
            // Both buttons dock at the bottom, with cancel below OK.
            this.Controls.Add(okButton);
            this.Controls.Add(cancelButton);
            this.AcceptButton = okButton;
            this.CancelButton = cancelButton;
            this.ClientSize = new System.Drawing.Size(360, 620);
            this.FormBorderStyle = FormBorderStyle.FixedDialog;
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.StartPosition = FormStartPosition.CenterParent;
            this.header.SectionImage = AppHeader.SectionImageType.FeatureTool;
            this.sourceTable.SelectedIndexChanged += (s, e) => this.ListFields();
            this.targetTable.SelectedIndexChanged += (s, e) => this.ListTargetFields();
            this.fields.SelectedIndexChanged += (s, e) => this.ListValues();
            // A field goes in as its name in square brackets and a value as a literal; nothing is
            // inserted without a selection.
            this.fields.DoubleClick += (s, e) => this.Insert(this.fields.SelectedItem == null ? null : "[" + ((Field)this.fields.SelectedItem).Name + "]");
            this.values.DoubleClick += (s, e) => this.Insert(this.values.SelectedItem == null ? null : Literal(this.values.SelectedItem));
            this.preview.Click += (s, e) => this.Preview();
        }

        public event EventHandler<PreviewTableRequestedEventArgs> PreviewTableRequested;

        public event EventHandler<FieldValuesRequestedArgs> FieldValuesRequested;

        public ApplicationNames AppName
        {
            get { return this.header.AppName; }
            set { this.header.AppName = value; }
        }

        public SortedDictionary<string, FieldList> Tables
        {
            get
            {
                return this.tables;
            }
            set
            {
                this.tables = value;
                this.sourceTable.Items.Clear();
                this.targetTable.Items.Clear();
                // Both combos get the same names in the dictionary's key order; the clears above
                // drop the old selections.
                foreach (string name in value.Keys)
                {
                    this.sourceTable.Items.Add(name);
                    this.targetTable.Items.Add(name);
                }
                // Selecting again raises SelectedIndexChanged, which lists the fields of the
                // source and target tables.
                this.SourceTable = this.pendingSource;
                this.TargetTable = this.pendingTarget;
            }
        }

        public string SourceTable
        {
            get { return this.sourceTable.SelectedItem as string; }
            // The name is kept even when Tables does not hold it yet.
            set { this.pendingSource = value; this.sourceTable.SelectedItem = value; }
        }

        public string TargetTable
        {
            get { return this.targetTable.SelectedItem as string; }
            set { this.pendingTarget = value; this.targetTable.SelectedItem = value; }
        }

        public string TargetFieldName
        {
            get { return this.targetField.Text; }
            set { this.targetField.Text = value; }
        }

        /// <summary>The target field of the target table, or a new field of the chosen type by that name.</summary>
        public Field TargetField
        {
            get
            {
                FieldList list;
                // Looks the name up among the target table's fields. When the table is unknown or
                // the lookup gives null, a new Field is made from the typed name and the chosen
                // DataType.
                Field existing = this.TargetTable != null && this.tables.TryGetValue(this.TargetTable, out list) ? list.GetFieldByName(this.TargetFieldName) : null;
                return existing ?? new Field(this.TargetFieldName, (DataType)this.newFieldType.SelectedItem, -1, null, false, true);
            }
        }

        public string ExpressionLiteral
        {
            get { return this.expression.Text; }
            set { this.expression.Text = value; }
        }

        public bool ApplyToSelectionEnabled
        {
            get { return this.applyToSelection.Enabled; }
            // Disabling also unchecks the box, while enabling keeps its current check state.
            set { this.applyToSelection.Enabled = value; this.applyToSelection.Checked = value && this.applyToSelection.Checked; }
        }

        public bool ApplyToSelection
        {
            // True only while the box is both enabled and checked.
            get { return this.applyToSelection.Enabled && this.applyToSelection.Checked; }
            set { this.applyToSelection.Checked = value; }
        }

        /// <summary>The texts of the preview: the expression's value for each previewed feature, or the error.</summary>
        internal IEnumerable<string> PreviewValues
        {
            get
            {
                foreach (object value in this.previewValues.Items)
                {
                    // Every item is a string, either an evaluated value or an error message.
                    yield return (string)value;
                }
            }
        }

        private void ListFields()
        {
            this.fields.Items.Clear();
            FieldList list;
            if (this.SourceTable != null && this.tables.TryGetValue(this.SourceTable, out list))
            {
                foreach (Field field in list)
                {
                    this.fields.Items.Add(field);
                }
            }
        }

        private void ListTargetFields()
        {
            // The typed name is kept across the refill, so a new field name survives a change of
            // target table.
            string name = this.targetField.Text;
            this.targetField.Items.Clear();
            FieldList list;
            if (this.TargetTable != null && this.tables.TryGetValue(this.TargetTable, out list))
            {
                foreach (Field field in list)
                {
                    this.targetField.Items.Add(field.Name);
                }
            }
            this.targetField.Text = name;
        }

        private void ListValues()
        {
            this.values.Items.Clear();
            Field field = this.fields.SelectedItem as Field;
            // Without a selected field or a handler, the values list stays empty.
            if (field == null || this.FieldValuesRequested == null)
            {
                return;
            }
            FieldValuesRequestedArgs args = new FieldValuesRequestedArgs(this.SourceTable, field.Name);
            this.FieldValuesRequested(this, args);
            // A handler that leaves Values null also gives an empty list.
            if (args.Values != null)
            {
                foreach (object value in args.Values)
                {
                    this.values.Items.Add(value);
                }
            }
        }

        private void Insert(string text)
        {
            if (text != null)
            {
                this.expression.SelectedText = text;
            }
        }

        private static string Literal(object value)
        {
            // Strings get single quotes, and other values use the invariant culture, so 2.5 is
            // written as 2.5 whatever the user's culture.
            if (value is string)
            {
                return "'" + value + "'";
            }
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        private void Preview()
        {
            this.previewValues.Items.Clear();
            PreviewTableRequestedEventArgs args = new PreviewTableRequestedEventArgs(this.SourceTable, PreviewCount);
            if (this.PreviewTableRequested != null)
            {
                this.PreviewTableRequested(this, args);
            }
            // Without a handler, or a FeatureTable from it, the preview list stays empty.
            if (args.FeatureTable == null)
            {
                return;
            }
            try
            {
                // The expression is parsed once and evaluated for each feature, and each value is
                // shown in the user's culture.
                Expression parsed = new Expression(this.ExpressionLiteral);
                foreach (Feature feature in args.FeatureTable)
                {
                    this.previewValues.Items.Add(Convert.ToString(parsed.Evaluate(feature, null), CultureInfo.CurrentCulture));
                }
            }
            catch (Exception ex) when (ex is FormatException || ex is InvalidCastException || ex is ArgumentException || ex is KeyNotFoundException)
            {
                // A parse or evaluation error of these kinds ends the preview with its message
                // after any values already shown; other exceptions are not caught here.
                this.previewValues.Items.Add(ex.Message);
            }
        }
    }
}
