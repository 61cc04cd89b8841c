/*
 * Shows the licence state the host has set and turns clicks into events: four image buttons each
 * raise one licence event, and in demo mode the edition combo stores the chosen name in
 * EditionName before raising DemoVersionChanged. The host sets AvailableEditions and EditionName
 * before Demo, because the Demo setter refills and selects the combo from them. The state label
 * text is rebuilt only when the control's visibility changes, so values set while it is shown
 * appear only after the next change of visibility.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Windows.Forms;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Properties;

namespace Zalnonor.SpatialManager.Common.UI.Controls
{
    /// <summary>
    /// The licence page of the settings: the licence state the host sets (edition, validity, days left,
    /// support end, activation key, computer id), the buttons of the online licence actions and, in
    /// demo mode, the choice of the edition to try (DemoVersionChanged; EditionName is the chosen one).
    /// </summary>
    public class LicenseOptions : UserControl
    {
        /// <summary>
        /// Disabled until Demo is set true; DropDownList lets only listed editions be chosen.
        /// </summary>
        private readonly ComboBox editions = new ComboBox { DropDownStyle = ComboBoxStyle.DropDownList, Dock = DockStyle.Top, Enabled = false };
        private readonly Label state = new Label { Dock = DockStyle.Top, Height = 80 };
        private readonly TextBox key = new TextBox { Dock = DockStyle.Top, ReadOnly = true };
        private readonly TextBox computer = new TextBox { Dock = DockStyle.Top, ReadOnly = true };
        private readonly FlowLayoutPanel buttons = new FlowLayoutPanel { Dock = DockStyle.Top, Height = 32 };
        private List<string> availableEditions = new List<string>();
        private bool demo;
        /// <summary>
        /// True while Demo refills the combo, so the selection changes this causes neither
        /// overwrite EditionName nor raise DemoVersionChanged.
        /// </summary>
        private bool filling;

        public LicenseOptions()
        {
            // The buttons appear left to right in this order: activate, support licence, refresh,
            // deactivate. The events carry no data, so handlers read the properties.
            this.AddButton(Resources.key_go, (s, e) => this.ActivateLicenseClicked?.Invoke(this, EventArgs.Empty));
            this.AddButton(Resources.license, (s, e) => this.ActivateSupportLicenseClicked?.Invoke(this, EventArgs.Empty));
            this.AddButton(Resources.Refresh, (s, e) => this.RefreshLicenseClicked?.Invoke(this, EventArgs.Empty));
            this.AddButton(Resources.key_delete, (s, e) => this.DeactivateLicenseClicked?.Invoke(this, EventArgs.Empty));
            this.editions.SelectedIndexChanged += (s, e) =>
            {
                // Only a choice made outside a refill counts; a null selection changes nothing.
                if (!this.filling && this.editions.SelectedItem != null)
                {
                    this.EditionName = (string)this.editions.SelectedItem;
                    this.DemoVersionChanged?.Invoke(this, EventArgs.Empty);
                }
            };
            // Docked controls are laid out from the last added, so from the top they stack as
            // editions, state, key, computer id, then the buttons.
            this.Controls.AddRange(new Control[] { this.buttons, this.computer, this.key, this.state, this.editions });
        }

        public event EventHandler ActivateLicenseClicked;

        public event EventHandler ActivateSupportLicenseClicked;

        public event EventHandler DeactivateLicenseClicked;

        public event EventHandler RefreshLicenseClicked;

        public event EventHandler DemoVersionChanged;

        /// <summary>The editions a demo can be switched to (their names).</summary>
        public List<string> AvailableEditions
        {
            get
            {
                return this.availableEditions;
            }
            set
            {
                // Null becomes an empty list, so the Demo setter never meets a null list.
                this.availableEditions = value ?? new List<string>();
            }
        }

        public SpmProductEnum Product { get; set; }

        public EditionEnum Edition { get; set; }

        public string EditionName { get; set; }

        /// <summary>In demo mode the edition to try can be chosen among AvailableEditions.</summary>
        public bool Demo
        {
            get
            {
                return this.demo;
            }
            set
            {
                this.demo = value;
                // Clearing and refilling the items fires SelectedIndexChanged, which the flag
                // turns into a no-op.
                this.filling = true;
                this.editions.Items.Clear();
                this.editions.Items.AddRange(this.availableEditions.ToArray());
                this.editions.SelectedItem = this.EditionName;
                // Outside demo the list is still filled and shows EditionName when it is listed,
                // but cannot be changed.
                this.editions.Enabled = value;
                this.filling = false;
            }
        }

        public bool Floating { get; set; }

        public bool UnlimitedDemo { get; set; }

        public bool StatusValid { get; set; }

        public int RemainingUsageDays { get; set; }

        public bool Leasing { get; set; }

        public DateTime SupportEndDate { get; set; }

        public int SupportEndDateRemainingDays { get; set; }

        public string ActivationKey
        {
            get { return this.key.Text; }
            set { this.key.Text = value; }
        }

        public string ComputerID
        {
            get { return this.computer.Text; }
            set { this.computer.Text = value; }
        }

        protected override void OnVisibleChanged(EventArgs e)
        {
            base.OnVisibleChanged(e);
            // The state lines: the edition, the refusal when not valid, the days left (when limited) and the end of
            // support (when there is one).
            List<string> lines = new List<string> { this.EditionName ?? this.Edition.ToString() };
            if (!this.StatusValid)
            {
                lines.Add(Resources.strLicenseValidationFailed);
            }
            // Either int.MinValue or an unlimited demo leaves out the day count. For example,
            // EditionName null, StatusValid false, 12 days and no support date give three lines:
            // the Edition name, the failure text and 12.
            if (!this.UnlimitedDemo && this.RemainingUsageDays != int.MinValue)
            {
                lines.Add(this.RemainingUsageDays.ToString(CultureInfo.CurrentCulture));
            }
            // A default SupportEndDate counts as no support end; otherwise the short date is
            // followed by its remaining days in brackets.
            if (this.SupportEndDate != default(DateTime))
            {
                lines.Add(this.SupportEndDate.ToString("d", CultureInfo.CurrentCulture) + " (" + this.SupportEndDateRemainingDays.ToString(CultureInfo.CurrentCulture) + ")");
            }
            this.state.Text = string.Join(Environment.NewLine, lines);
        }

        private void AddButton(System.Drawing.Image image, EventHandler click)
        {
            // These are fixed-size, image-only buttons, and the flow panel places them in the
            // order they are added.
            Button button = new Button { Image = image, Width = 32, Height = 26 };
            button.Click += click;
            this.buttons.Controls.Add(button);
        }
    }
}
