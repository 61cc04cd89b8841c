/*
 * Shows a checklist of layers grouped under Guid keys and passes each checked layer, one at a
 * time, to subscribers of the item-checked callback. Callers register groups with AddGroup and
 * layers with AddItem before the form is shown. When the form first appears, it builds the list
 * from those dictionaries, checking layers that have a connection and greying out those that do
 * not. Yes walks the checked items and raises a cancellable argument for each, closing with OK
 * only if the whole pass finishes uncancelled. The cancelled, processing and currentArgs fields
 * are shared between that pass and the Cancel button and Escape key, which request a stop through
 * the item-checking callback.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Runtime.InteropServices;
using System.Security.Cryptography;
using System.Threading;
using System.Windows.Forms;
using Zalnonor;
using Zalnonor.Common;
using Zalnonor.Common.UI.Forms;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.SpatialManager.Common.UI.Dialogs;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Properties;

internal sealed class LayerSelectionForm : OcForm
{
    // Fields
    bool cancelled;
    /// <summary>
    /// Arguments of the item being handled in the Yes pass; RequestCancel forwards this same
    /// object, so it holds the last item raised, or null before any pass.
    /// </summary>
    LayerCancelEventArgs currentArgs;
    /// <summary>
    /// True while ButtonYes_Click loops over items; ButtonCancel_Click uses it to choose between
    /// requesting a stop and closing.
    /// </summary>
    bool processing;
    /// <summary>
    /// Multicast delegates kept up to date by the Add/Remove handler methods below and raised by
    /// OnItemChecking and OnItemChecked.
    /// </summary>
    EventHandler<LayerCancelEventArgs> itemChecking;
    EventHandler<LayerCancelEventArgs> itemChecked;
    IContainer components;
    ListView listView;
    ColumnHeader columnName;
    ColumnHeader columnNumber;
    Button buttonYes;
    Button buttonNo;
    Button buttonCancel;
    /// <summary>
    /// Marks layers without a connection; ListView_ItemSelectionChanged compares against it to keep
    /// those items unselected.
    /// </summary>
    Color disabledColor = Color.LightGray;
    /// <summary>
    /// AddGroup adds to this dictionary and to groupLayers together, so both hold the same keys.
    /// </summary>
    Dictionary<Guid, string> groupNames = new Dictionary<Guid, string>();
    Dictionary<Guid, List<ConnectedLayer>> groupLayers = new Dictionary<Guid, List<ConnectedLayer>>();

    // Methods
    internal LayerSelectionForm(bool allowCancel)
    {
        // The license is checked after the controls are created; an unlicensed call throws before
        // the form can be shown.
        this.InitializeComponent();

        if (!LicenseGuard.IsLicensed())
            throw LicenseGuard.CreateLicenseException();

        if (allowCancel == false)
        {
            // Move the buttons into the place of the hidden Cancel button
            this.buttonYes.Location = this.buttonNo.Location;
            this.buttonNo.Location = this.buttonCancel.Location;

            // Hiding Cancel also changes Escape handling, because Form_KeyUp checks this
            // visibility and closes with OK instead of requesting a stop.
            this.buttonCancel.Visible = false;
        }
    }

    /// <summary>
    /// Dictionary.Add throws ArgumentException on a duplicate id. Register every group before the
    /// form is shown, since Form_Shown reads the groups when the form appears.
    /// </summary>
    internal void AddGroup(Guid groupId, string groupName)
    {
        this.groupNames.Add(groupId, groupName);
        this.groupLayers.Add(groupId, new List<ConnectedLayer>());
    }

    internal void AddItem(Guid groupId, ConnectedLayer layer)
    {
        // A layer for an unregistered group is rejected with AppException; within a group, layers
        // keep the order they were added in.
        if (!this.groupNames.ContainsKey(groupId))
            throw new Zalnonor.Common.AppException(StringTable.ctw(-2106691874), new Zalnonor.Common.KeyNotFoundException().Message);

        this.groupLayers[groupId].Add(layer);
    }

    /// <summary>
    /// Sets the flag the Yes loop checks before its next item, then notifies item-checking handlers
    /// with currentArgs so they can react to the item in progress.
    /// </summary>
    private void RequestCancel()
    {
        this.cancelled = true;
        this.OnItemChecking(this, this.currentArgs);
    }

    /// <summary>
    /// Lock-free subscribe: build a combined delegate from the value read, and swap it in only if
    /// the field still holds that value. If another thread changed it meanwhile, CompareExchange
    /// returns the newer value and the loop retries with it. The other three Add/Remove methods
    /// follow the same pattern.
    /// </summary>
    internal void AddItemCheckingHandler(EventHandler<LayerCancelEventArgs> handler)
    {
        EventHandler<LayerCancelEventArgs> actual = this.itemChecking;
        EventHandler<LayerCancelEventArgs> left;

        do
        {
            left = actual;
            var right = (EventHandler<LayerCancelEventArgs>)Delegate.Combine(left, handler);
            actual = Interlocked.CompareExchange(ref this.itemChecking, right, left);
        }
        while (actual != left);
    }

    /// <summary>
    /// Delegate.Remove yields null once the last handler is gone, leaving OnItemChecking with
    /// nothing to raise.
    /// </summary>
    internal void RemoveItemCheckingHandler(EventHandler<LayerCancelEventArgs> handler)
    {
        EventHandler<LayerCancelEventArgs> actual = this.itemChecking;
        EventHandler<LayerCancelEventArgs> left;
        
        do
        {
            left = actual;
            var right = (EventHandler<LayerCancelEventArgs>)Delegate.Remove(left, handler);
            actual = Interlocked.CompareExchange(ref this.itemChecking, right, left);
        } 
        while (actual != left);
    }

    void OnItemChecking(object sender, LayerCancelEventArgs e)
    {
        if (this.itemChecking != null)
            this.itemChecking(sender, e);
    }

    internal void AddItemCheckedHandler(EventHandler<LayerCancelEventArgs> handler)
    {
        EventHandler<LayerCancelEventArgs> actual = this.itemChecked;
        EventHandler<LayerCancelEventArgs> left;

        do
        {
            left = actual;
            var right = (EventHandler<LayerCancelEventArgs>)Delegate.Combine(left, handler);
            actual = Interlocked.CompareExchange(ref this.itemChecked, right, left);
        }
        while (actual != left);
    }

    internal void RemoveItemCheckedHandler(EventHandler<LayerCancelEventArgs> handler)
    {
        EventHandler<LayerCancelEventArgs> actual = this.itemChecked;
        EventHandler<LayerCancelEventArgs> left;

        do
        {
            left = actual;
            var right = (EventHandler<LayerCancelEventArgs>)Delegate.Remove(left, handler);
            actual = Interlocked.CompareExchange(ref this.itemChecked, right, left);
        }
        while (actual != left);
    }

    void OnItemChecked(object sender, LayerCancelEventArgs e)
    {
        if (this.itemChecked != null)
            this.itemChecked(sender, e);
    }

    private void ButtonYes_Click(object sender, EventArgs e)
    {
        // The list and the Yes/No buttons are disabled for the pass so the checked set cannot
        // change while it is iterated; Cancel stays enabled as the way to stop.
        this.buttonYes.Enabled = false;
        this.buttonNo.Enabled = false;
        this.listView.Enabled = false;

        this.cancelled = false;
        this.processing = true;

        // Items are visited in list order. Example: A, B and C are checked and B's handler sets
        // Cancel. A is unchecked, while B and C stay checked and the form stays open, so pressing
        // Yes again resumes from B.
        foreach (ListViewItem item in this.listView.Items)
        {
            // Picks up a stop requested through RequestCancel while the previous item was being
            // handled.
            if (this.cancelled)
                break;

            if (!item.Checked)
                continue;

            this.currentArgs = new LayerCancelEventArgs((Guid)item.Group.Tag, (ConnectedLayer)item.Tag);
            this.OnItemChecked(this, this.currentArgs);

            if (this.currentArgs.Cancel)
                this.cancelled = true;
            else
                item.Checked = false;
        }
        
        this.processing = false;

        // Only an uncancelled pass closes with OK; otherwise the controls are re-enabled for
        // another attempt.
        if (!this.cancelled)
        {
            this.DialogResult = DialogResult.OK;
            this.Close();

            return;
        }

        this.buttonYes.Enabled = true;
        this.buttonNo.Enabled = true;
        this.listView.Enabled = true;
    }

    private void ButtonCancel_Click(object sender, EventArgs e)
    {
        // While items are being processed, Cancel only requests a stop and does not close the
        // form: the button has already set the form's Cancel result, which is taken back.
        if (this.processing)
        {
            this.DialogResult = DialogResult.None;
            this.RequestCancel();
            return;
        }

        this.DialogResult = DialogResult.Cancel;
        this.Close();
    }

    private void ListView_ItemSelectionChanged(object sender, ListViewItemSelectionChangedEventArgs e)
    {
        // Selecting a greyed item deselects it at once; this handler only affects selection, not
        // the check box.
        if (e.Item.ForeColor == this.disabledColor && e.IsSelected)
            e.Item.Selected = false;
    }

    private void Form_KeyUp(object sender, KeyEventArgs e)
    {
        // With Cancel hidden, Escape counts as acceptance and closes with OK; with Cancel visible,
        // it only requests a stop and leaves the form open.
        if (e.KeyCode == Keys.Escape)
        {
            if (this.buttonCancel.Visible == false)
            {
                this.DialogResult = DialogResult.OK;
                this.Close();
            }
            else
            {
                this.RequestCancel();
            }
        }
    }

    /// <summary>
    /// Runs when the form first appears, so every group and item must be registered before showing
    /// it.
    /// </summary>
    private void Form_Shown(object sender, EventArgs e)
    {
        this.listView.Tag = false;
        this.cancelled = false;
        ListViewItem item;
        
        List<string> messages = new List<string>();
        
        int checkedCount = 0;

        foreach (var pair in this.groupLayers)
        {
            var group = this.listView.Groups.Add(pair.Key.ToString(), this.groupNames[pair.Key]);
            group.Tag = pair.Key;

            foreach (var feature in pair.Value)
            {
                // At the c_Pack1 level, a layer whose feature table has more than 4 changes is
                // left out of the list and its name is collected for the notice below;
                // ChangesCount 5 excludes it, while 4 keeps it.
                if (LicenseGuard.Remaining == LicenseGuard.LicenseLevel.c_Pack1 && ((FeatureTable)feature.GetLayer().FeatureTable).ChangesCount > 4)
                {
                    messages.Add(feature.GetLayerName());
                    continue;
                }

                item = this.listView.Items.Add(feature.GetLayerName());
                item.Group = group;
                item.Tag = feature;

                // Only connected layers start checked and count toward checkedCount; the others
                // are greyed and given an explanatory tooltip.
                if (feature.HasConnection())
                {
                    item.Checked = true;
                    checkedCount++;
                }
                else
                {
                    item.Checked = false;
                    item.ForeColor = this.disabledColor;
                    item.ToolTipText = Resources.strTheLayerHasNoKnownOrigin;
                }
            }
        }

        // count > 0 for demo version
        if (messages.Count > 0)
        {
            var message = string.Empty;
            var layers = string.Empty;
            // Names are joined one per line, so "A" and "B" give "A\nB"; the 4 passed to the
            // format is the same change limit used above.
            foreach (var layerName in messages)
            {
                if (!string.IsNullOrEmpty(layers))
                    layers += "\n";
                layers += layerName;
            }
            message = string.Format(
                CultureInfo.CurrentUICulture, 
                Resources.strTrialVersionSaveTable,
                4,
                layers);

            // The handler is attached only while the modal dialog is open and detached before the
            // using block disposes the dialog.
            using (var dialog = new TrialVersionDialog(LicenseGuard.RemainingUsageDays, default(SpmProductEnum), LicenseGuard.GetCurrentEdition(), Resources.strTrialVersionTitle, message, false))
            {
                dialog.SetLicenseClicked += LayerSelectionForm.OnSetLicenseClicked;
                dialog.ShowDialog(this);
                dialog.SetLicenseClicked -= LayerSelectionForm.OnSetLicenseClicked;
            }
        }

        // For demo version - if there are not allowed layers for editing
        if (checkedCount == 0)
        {
            // If no item started checked, including when every layer was excluded or unconnected,
            // the form closes at once with No before the user can press anything.
            this.DialogResult = DialogResult.No;
            this.Close();
        }
    }

    static void OnSetLicenseClicked(object sender, EventArgs e)
    {
        // The trial dialog arrives as sender and becomes the owner of the license activation; the
        // as cast gives null if the sender is not a Form.
        var dialog = sender as Form;
        
        LicenseGuard.ActivateLicenseDialog(dialog);
    }

    // Protected methods
    protected override void Dispose(bool disposing)
    {
        // Releases designer-created components before the base form disposes its controls.
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }

        base.Dispose(disposing);
    }

    // Assigns the Views
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(LayerSelectionForm));
        this.listView = new System.Windows.Forms.ListView();
        this.columnName = new System.Windows.Forms.ColumnHeader();
        this.columnNumber = new System.Windows.Forms.ColumnHeader();
        this.buttonYes = new System.Windows.Forms.Button();
        this.buttonNo = new System.Windows.Forms.Button();
        this.buttonCancel = new System.Windows.Forms.Button();
        this.SuspendLayout();
        // 
        // listView
        // 
        resources.ApplyResources(this.listView, "listView");
        this.listView.CheckBoxes = true;
        this.listView.Columns.AddRange(new System.Windows.Forms.ColumnHeader[] {
        this.columnName,
        this.columnNumber});
        this.listView.HeaderStyle = System.Windows.Forms.ColumnHeaderStyle.None;
        this.listView.Name = "listView";
        this.listView.UseCompatibleStateImageBehavior = false;
        this.listView.View = System.Windows.Forms.View.Details;
        this.listView.ItemSelectionChanged += new System.Windows.Forms.ListViewItemSelectionChangedEventHandler(this.ListView_ItemSelectionChanged);
        // 
        // columnName
        // 
        resources.ApplyResources(this.columnName, "columnName");
        // 
        // columnNumber
        // 
        resources.ApplyResources(this.columnNumber, "columnNumber");
        // 
        // buttonYes
        // 
        resources.ApplyResources(this.buttonYes, "buttonYes");
        this.buttonYes.Name = "buttonYes";
        this.buttonYes.UseVisualStyleBackColor = true;
        this.buttonYes.Click += new System.EventHandler(this.ButtonYes_Click);
        // 
        // buttonNo
        // 
        resources.ApplyResources(this.buttonNo, "buttonNo");
        this.buttonNo.DialogResult = System.Windows.Forms.DialogResult.No;
        this.buttonNo.Name = "buttonNo";
        this.buttonNo.UseVisualStyleBackColor = true;
        // 
        // buttonCancel
        // 
        resources.ApplyResources(this.buttonCancel, "buttonCancel");
        this.buttonCancel.DialogResult = System.Windows.Forms.DialogResult.Cancel;
        this.buttonCancel.Name = "buttonCancel";
        this.buttonCancel.UseVisualStyleBackColor = true;
        this.buttonCancel.Click += new System.EventHandler(this.ButtonCancel_Click);
        // 
        // LayerSelectionForm
        // 
        this.AcceptButton = this.buttonYes;
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.CancelButton = this.buttonCancel;
        this.Controls.Add(this.buttonCancel);
        this.Controls.Add(this.buttonNo);
        this.Controls.Add(this.buttonYes);
        this.Controls.Add(this.listView);
        this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedSingle;
        this.KeyPreview = true;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "LayerSelectionForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Shown += new System.EventHandler(this.Form_Shown);
        this.KeyUp += new System.Windows.Forms.KeyEventHandler(this.Form_KeyUp);
        this.ResumeLayout(false);

    }

}


