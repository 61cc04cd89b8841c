/*
 * A read-only grid with six columns that have no header text. LoadValidations clears the rows and
 * adds one row per validation, in the collection's order. A null collection leaves the grid empty.
 */
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data.Features;

namespace Zalnonor.SpatialManager.WinApp.Base.UI
{
    /// <summary>
    /// Lists the validations of a replacement run: feature index, field, old and new value, result and
    /// reason, one row each.
    /// </summary>
    internal class ValidationGrid : DataGridView
    {
        internal ValidationGrid()
        {
            this.ReadOnly = true;
            this.AllowUserToAddRows = false;
            this.AllowUserToDeleteRows = false;
            this.RowHeadersVisible = false;
            this.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
            this.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
            this.ColumnCount = 6;
        }

        internal void LoadValidations(FeatureTablePropertyValidationCol validations)
        {
            this.Rows.Clear();
            if (validations == null)
            {
                return;
            }
            foreach (FeaturePropertyValidation validation in validations)
            {
                // The values must stay in this order to line up with the six columns created by
                // ColumnCount in the constructor.
                this.Rows.Add(validation.FeatureIndex, validation.FieldName, validation.OldValue, validation.NewValue, validation.ValidationResult, validation.Reason);
            }
        }
    }
}
