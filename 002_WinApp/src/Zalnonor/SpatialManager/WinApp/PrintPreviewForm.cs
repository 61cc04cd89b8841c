/*
 * A dialog that previews a map print document and lets the user change its margins and place the
 * map on the page. The caller hands over the document through SetDocument before showing the form.
 * OnShown then binds the document to the preview control and resets its alignment to
 * middle-center, which matches the two center buttons that start checked. The alignment buttons
 * form two three-way groups, and each handler keeps one button checked per group.
 * UpdateMapAlignment then combines the two choices into one ContentAlignment and redraws the
 * preview.
 */
namespace Zalnonor.SpatialManager.WinApp
{
    using DevComponents.DotNetBar;
    using Zalnonor.DotNetMap.UI.Print;
    using Zalnonor.SpatialManager.WinApp.Properties;
    using System;
    using System.ComponentModel;
    using System.Drawing;
    using System.Drawing.Printing;
    using System.Resources;
    using System.Windows.Forms;

    internal sealed class PrintPreviewForm : Office2007Form
    {
        /// <summary>
        /// Shared by the preview control, the margins dialog and the alignment handlers; it stays
        /// null until SetDocument is called.
        /// </summary>
        private Document document;
        private IContainer components;
        private PrintPreviewControl printPreviewControl;
        private PageSetupDialog pageSetupDialog;
        private PrintDialog printDialog;
        private DevComponents.DotNetBar.ButtonX setMarginsButton;
        private DevComponents.DotNetBar.ButtonX okButton;
        private DevComponents.DotNetBar.ButtonX cancelButton;
        private DevComponents.DotNetBar.ButtonX rightButton;
        private DevComponents.DotNetBar.ButtonX horizontalCenterButton;
        private DevComponents.DotNetBar.ButtonX leftButton;
        private DevComponents.DotNetBar.ButtonX topButton;
        private DevComponents.DotNetBar.ButtonX verticalCenterButton;
        private DevComponents.DotNetBar.ButtonX bottomButton;

        internal PrintPreviewForm()
        {
            InitializeComponent();
            // The license check runs after the controls are built, so a failed check throws out of
            // the constructor and the caller never receives a form.
            if (!LicenseGuard.IsLicensed())
                throw LicenseGuard.CreateLicenseException();
        }

        internal Document GetDocument()
        {
            return document;
        }

        internal void SetDocument(Document value)
        {
            document = value;
        }

        private void OnCancelClick(object sender, EventArgs args)
        {
            Close();
        }

        /// <summary>
        /// OK and Cancel both just close the form. The DialogResult set on each button in
        /// InitializeComponent tells the caller which one was used.
        /// </summary>
        private void OnOkClick(object sender, EventArgs args)
        {
            Close();
        }

        private void OnSetMarginsClick(object sender, EventArgs args)
        {
            // The dialog starts from the preview control's document settings, which belong to the
            // same document that OnShown bound. On OK, the edited settings are written back and
            // the preview is rebuilt.
            pageSetupDialog.PageSettings = printPreviewControl.Document.DefaultPageSettings;
            pageSetupDialog.AllowPrinter = true;
            if (pageSetupDialog.ShowDialog(this) != DialogResult.OK)
                return;
            document.DefaultPageSettings = pageSetupDialog.PageSettings;
            printPreviewControl.InvalidatePreview();
        }

        private void OnHorizontalAlignClick(object sender, EventArgs args)
        {
            // Only the clicked button stays checked, so the three buttons act as one choice. The
            // clicked button then takes the lowest child index the group held, which puts it first
            // in z-order among the three.
            horizontalCenterButton.Checked = sender == horizontalCenterButton;
            rightButton.Checked = sender == rightButton;
            leftButton.Checked = sender == leftButton;
            Controls.SetChildIndex(sender as Control, GetFirstHorizontalButtonIndex());
            UpdateMapAlignment();
        }

        private void OnShown(object sender, EventArgs args)
        {
            printPreviewControl.UseAntiAlias = true;
            // OnShown uses document without a null check, so SetDocument must run before the form
            // is shown.
            printPreviewControl.Document = document;
            document.IsPreview = true;
            document.ExpandExtentToPageSize = false;
            document.MapAlignment = ContentAlignment.MiddleCenter;
        }

        private void OnVerticalAlignClick(object sender, EventArgs args)
        {
            verticalCenterButton.Checked = sender == verticalCenterButton;
            bottomButton.Checked = sender == bottomButton;
            topButton.Checked = sender == topButton;
            Controls.SetChildIndex(sender as Control, GetFirstVerticalButtonIndex());
            UpdateMapAlignment();
        }

        private int GetFirstHorizontalButtonIndex()
        {
            // The value 10000 only seeds the comparison, so the result is the smallest child index
            // of the three buttons. With the Controls.Add order in InitializeComponent,
            // rightButton sits at 0, so clicking leftButton (at 3) moves it to 0.
            return Math.Min(Math.Min(Math.Min(10000, Controls.GetChildIndex(rightButton)), Controls.GetChildIndex(leftButton)), Controls.GetChildIndex(horizontalCenterButton));
        }

        private int GetFirstVerticalButtonIndex()
        {
            // Works the same way for the vertical group, whose smallest starting index is
            // topButton at 1.
            return Math.Min(Math.Min(Math.Min(10000, Controls.GetChildIndex(bottomButton)), Controls.GetChildIndex(verticalCenterButton)), Controls.GetChildIndex(topButton));
        }

        private void UpdateMapAlignment()
        {
            // The vertical choice picks the row and the horizontal choice picks the column; for
            // example, top with right gives TopRight. If no vertical button is checked, the
            // alignment stays as it was, but the preview is still invalidated.
            if (topButton.Checked)
            {
                if (leftButton.Checked)
                    document.MapAlignment = ContentAlignment.TopLeft;
                if (horizontalCenterButton.Checked)
                    document.MapAlignment = ContentAlignment.TopCenter;
                if (rightButton.Checked)
                    document.MapAlignment = ContentAlignment.TopRight;
            }
            else if (verticalCenterButton.Checked)
            {
                if (leftButton.Checked)
                    document.MapAlignment = ContentAlignment.MiddleLeft;
                if (horizontalCenterButton.Checked)
                    document.MapAlignment = ContentAlignment.MiddleCenter;
                if (rightButton.Checked)
                    document.MapAlignment = ContentAlignment.MiddleRight;
            }
            else if (bottomButton.Checked)
            {
                if (leftButton.Checked)
                    document.MapAlignment = ContentAlignment.BottomLeft;
                if (horizontalCenterButton.Checked)
                    document.MapAlignment = ContentAlignment.BottomCenter;
                if (rightButton.Checked)
                    document.MapAlignment = ContentAlignment.BottomRight;
            }
            printPreviewControl.InvalidatePreview();
        }

        protected override void Dispose(bool disposing)
        {
            // The designer container is disposed only on explicit disposal, never on the finalizer
            // path.
            if (disposing && components != null)
                components.Dispose();
            base.Dispose(disposing);
        }

        /// <summary>
        /// The Controls.Add order here sets the starting child indices that the
        /// GetFirst...ButtonIndex methods read. Both center buttons start checked to match the
        /// MiddleCenter that OnShown sets.
        /// </summary>
        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(PrintPreviewForm));
            printPreviewControl = new PrintPreviewControl();
            pageSetupDialog = new PageSetupDialog();
            printDialog = new PrintDialog();
            setMarginsButton = new DevComponents.DotNetBar.ButtonX();
            okButton = new DevComponents.DotNetBar.ButtonX();
            cancelButton = new DevComponents.DotNetBar.ButtonX();
            rightButton = new DevComponents.DotNetBar.ButtonX();
            horizontalCenterButton = new DevComponents.DotNetBar.ButtonX();
            leftButton = new DevComponents.DotNetBar.ButtonX();
            topButton = new DevComponents.DotNetBar.ButtonX();
            verticalCenterButton = new DevComponents.DotNetBar.ButtonX();
            bottomButton = new DevComponents.DotNetBar.ButtonX();
            SuspendLayout();
            resources.ApplyResources(printPreviewControl, "printPreviewControl");
            printPreviewControl.Name = "printPreviewControl";
            pageSetupDialog.EnableMetric = true;
            printDialog.UseEXDialog = true;
            resources.ApplyResources(setMarginsButton, "setMarginsButton");
            setMarginsButton.AccessibleRole = AccessibleRole.PushButton;
            setMarginsButton.ColorTable = eButtonColor.OrangeWithBackground;
            setMarginsButton.Image = Resources.Margins;
            setMarginsButton.Name = "setMarginsButton";
            setMarginsButton.Style = eDotNetBarStyle.StyleManagerControlled;
            setMarginsButton.Click += OnSetMarginsClick;
            resources.ApplyResources(okButton, "okButton");
            okButton.AccessibleRole = AccessibleRole.PushButton;
            okButton.ColorTable = eButtonColor.OrangeWithBackground;
            okButton.DialogResult = DialogResult.OK;
            okButton.Name = "okButton";
            okButton.Style = eDotNetBarStyle.StyleManagerControlled;
            okButton.Click += OnOkClick;
            resources.ApplyResources(cancelButton, "cancelButton");
            cancelButton.AccessibleRole = AccessibleRole.PushButton;
            cancelButton.ColorTable = eButtonColor.OrangeWithBackground;
            cancelButton.DialogResult = DialogResult.Cancel;
            cancelButton.Name = "cancelButton";
            cancelButton.Style = eDotNetBarStyle.StyleManagerControlled;
            cancelButton.Click += OnCancelClick;
            resources.ApplyResources(rightButton, "rightButton");
            rightButton.AccessibleRole = AccessibleRole.PushButton;
            rightButton.ColorTable = eButtonColor.OrangeWithBackground;
            rightButton.Image = Resources.ShapeAlignRight;
            rightButton.Name = "rightButton";
            rightButton.Style = eDotNetBarStyle.StyleManagerControlled;
            rightButton.Click += OnHorizontalAlignClick;
            resources.ApplyResources(horizontalCenterButton, "horizontalCenterButton");
            horizontalCenterButton.AccessibleRole = AccessibleRole.PushButton;
            horizontalCenterButton.Checked = true;
            horizontalCenterButton.ColorTable = eButtonColor.OrangeWithBackground;
            horizontalCenterButton.Image = Resources.ShapeAlignCenter;
            horizontalCenterButton.Name = "horizontalCenterButton";
            horizontalCenterButton.Style = eDotNetBarStyle.StyleManagerControlled;
            horizontalCenterButton.Click += OnHorizontalAlignClick;
            resources.ApplyResources(leftButton, "leftButton");
            leftButton.AccessibleRole = AccessibleRole.PushButton;
            leftButton.ColorTable = eButtonColor.OrangeWithBackground;
            leftButton.Image = Resources.ShapeAlignLeft;
            leftButton.Name = "leftButton";
            leftButton.Style = eDotNetBarStyle.StyleManagerControlled;
            leftButton.Click += OnHorizontalAlignClick;
            resources.ApplyResources(topButton, "topButton");
            topButton.AccessibleRole = AccessibleRole.PushButton;
            topButton.ColorTable = eButtonColor.OrangeWithBackground;
            topButton.Image = Resources.ShapeAlignTop;
            topButton.Name = "topButton";
            topButton.Style = eDotNetBarStyle.StyleManagerControlled;
            topButton.Click += OnVerticalAlignClick;
            resources.ApplyResources(verticalCenterButton, "verticalCenterButton");
            verticalCenterButton.AccessibleRole = AccessibleRole.PushButton;
            verticalCenterButton.Checked = true;
            verticalCenterButton.ColorTable = eButtonColor.OrangeWithBackground;
            verticalCenterButton.Image = Resources.ShapeAlignMiddle;
            verticalCenterButton.Name = "verticalCenterButton";
            verticalCenterButton.Style = eDotNetBarStyle.StyleManagerControlled;
            verticalCenterButton.Click += OnVerticalAlignClick;
            resources.ApplyResources(bottomButton, "bottomButton");
            bottomButton.AccessibleRole = AccessibleRole.PushButton;
            bottomButton.ColorTable = eButtonColor.OrangeWithBackground;
            bottomButton.Image = Resources.ShapeAlignBottom;
            bottomButton.Name = "bottomButton";
            bottomButton.Style = eDotNetBarStyle.StyleManagerControlled;
            bottomButton.Click += OnVerticalAlignClick;
            AcceptButton = okButton;
            resources.ApplyResources(this, "$this");
            AutoScaleMode = AutoScaleMode.Font;
            CancelButton = cancelButton;
            Controls.Add(rightButton);
            Controls.Add(topButton);
            Controls.Add(bottomButton);
            Controls.Add(leftButton);
            Controls.Add(horizontalCenterButton);
            Controls.Add(verticalCenterButton);
            Controls.Add(cancelButton);
            Controls.Add(okButton);
            Controls.Add(setMarginsButton);
            Controls.Add(printPreviewControl);
            DoubleBuffered = true;
            Name = "PrintPreviewDialog";
            ShowIcon = false;
            ShowInTaskbar = false;
            Shown += OnShown;
            ResumeLayout(false);
        }
    }
}
