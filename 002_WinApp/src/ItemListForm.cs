/*
 * Read-only dialog listing the given connection settings in a grid. One button serves as both
 * accept and cancel, so Enter or Escape closes it.
 */
using System.Collections.ObjectModel;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnonor.Common.UI.Forms;

sealed class ItemListForm : OcForm
{
    private IContainer components;
    private LayerGridView bondsGrid;
    private Label label1;
    private Button closeButton;

    internal ItemListForm(ReadOnlyCollection<ConnectionSettings> items)
    {
        InitializeComponent();
        // A failing check throws before the grid is filled.
        if (!LicenseGuard.IsLicensed())
            throw LicenseGuard.CreateLicenseException();
        bondsGrid.SetLayers(items);
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
            components.Dispose();
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        var resources = new ComponentResourceManager(typeof(ItemListForm));
        label1 = new Label();
        closeButton = new Button();
        bondsGrid = new LayerGridView();
        ((ISupportInitialize)bondsGrid).BeginInit();
        SuspendLayout();
        resources.ApplyResources(label1, "label1");
        label1.Name = "label1";
        resources.ApplyResources(closeButton, "closeButton");
        closeButton.DialogResult = DialogResult.Cancel;
        closeButton.Name = "closeButton";
        closeButton.UseVisualStyleBackColor = true;
        resources.ApplyResources(bondsGrid, "bondsGrid");
        bondsGrid.AllowUserToAddRows = false;
        bondsGrid.AllowUserToDeleteRows = false;
        bondsGrid.AllowUserToResizeRows = false;
        bondsGrid.AutoSizeColumnsMode = DataGridViewAutoSizeColumnsMode.Fill;
        bondsGrid.Name = "bondsGrid";
        bondsGrid.ReadOnly = true;
        bondsGrid.RowHeadersVisible = false;
        bondsGrid.SelectionMode = DataGridViewSelectionMode.FullRowSelect;
        AcceptButton = closeButton;
        resources.ApplyResources(this, "$this");
        AutoScaleMode = AutoScaleMode.Font;
        CancelButton = closeButton;
        Controls.Add(closeButton);
        Controls.Add(label1);
        Controls.Add(bondsGrid);
        MaximizeBox = false;
        MinimizeBox = false;
        Name = "BondsForm";
        ShowIcon = false;
        ((ISupportInitialize)bondsGrid).EndInit();
        ResumeLayout(false);
        PerformLayout();
    }
}
