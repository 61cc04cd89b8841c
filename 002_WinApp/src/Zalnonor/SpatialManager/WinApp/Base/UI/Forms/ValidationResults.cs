/*
 * Shows the outcome of a validation run in a small dialog: a success or error icon, a two-line
 * summary built from counts in the validation collection, and a grid of the individual validations
 * that can be shown or hidden. The constructor builds the controls, checks the license, then fills
 * in the summary, the button caption and the size limits, and finally loads the grid. Showing and
 * hiding the details goes through the button handler. It flips one flag, reapplies the caption and
 * the min/max size pair that match that flag, and remembers the expanded height between toggles.
 */
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using System.Windows.Forms;
using Zalnonor.Common;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.SpatialManager.WinApp.Properties;

namespace Zalnonor.SpatialManager.WinApp.Base.UI.Forms
{
    /// <summary>
    /// Class that represents the form showing the validation list
    /// </summary>
    internal class ValidationResults : Zalnonor.Common.UI.Forms.OcForm
    {
        #region constants

        /// <summary>
        /// Collapsed minimum and maximum height are both 140, so the collapsed form cannot be
        /// resized vertically and only its width can vary, from 450 to 1000.
        /// </summary>
        private const int CollapsedMaximumHeight = 140;
        private const int CollapsedMaximumWidth = 1000;
        private const int CollapsedMinimumHeight = 140;
        private const int CollapsedMinimumWidth = 450;
        /// <summary>
        /// The width limits are the same in both states (450..1000), so only the height range
        /// differs: 300..800 when expanded.
        /// </summary>
        private const int ExpandedMaximumHeight = 800;
        private const int ExpandedMaximumWidth = 1000;
        private const int ExpandedMinimumHeight = 300;
        private const int ExpandedMinimumWidth = 450;

        #endregion

        #region private fields

        /// <summary>
        /// Indicates if details are shown or not
        /// </summary>
        private bool expandedDetails;

        /// <summary>
        /// Height of form when details are total expanded
        /// </summary>
        private int expandedFormHeight;

        /// <summary>
        /// Validation List
        /// </summary>
        private FeatureTablePropertyValidationCol validationList;

        /// <summary>
        /// Designer components
        /// </summary>
        private System.ComponentModel.IContainer components;

        /// <summary>
        /// These controls are created in InitializeComponent; Separator and validationGrid are the
        /// details section that the button hides and shows.
        /// </summary>
        private System.Windows.Forms.Button showHideButton;
        private Zalnonor.SpatialManager.WinApp.Base.UI.ValidationGrid validationGrid;
        private System.Windows.Forms.TextBox txtValidationSummary;
        private System.Windows.Forms.PictureBox picImage;
        private System.Windows.Forms.Label Separator;

        #endregion

        #region constructor

        /// <summary>
        /// Default constructor
        /// </summary>
        /// <param name="validationList">Validation list</param>
        internal ValidationResults(FeatureTablePropertyValidationCol validationList)
            : base()
        {
            // The list is stored first because SetImageAndText reads it from the field rather than
            // from the parameter.
            this.validationList = validationList;

            // The controls must exist before the steps below assign their text, image and limits.
            this.InitializeComponent();

            // When the license check fails, the constructor throws, so no form is returned to the
            // caller.
            if (!LicenseGuard.IsLicensed())
            {
                throw LicenseGuard.CreateLicenseException();
            }

            // Set text and image
            this.SetImageAndText();

            // Set state of form
            this.SetButtonText();
            // expandedDetails is still false here, so the form opens collapsed with its height
            // fixed at 140.
            this.SetFormMinMaxSize();

            // Initialize validation container
            this.validationGrid.LoadValidations(validationList);
        }

        #endregion

        #region private methods

        /// <summary>
        /// Set button text (show details/Hide details)
        /// </summary>
        void SetButtonText()
        {
            // The arrows show which way the form will change when the button is clicked.
            if (this.expandedDetails)
            {
                this.showHideButton.Text = Resources.strHideDetails + " <<";
            }
            else
            {
                this.showHideButton.Text = Resources.strShowDetails + " >>";
            }
        }

        /// <summary>
        /// Sets form min and max size
        /// </summary>
        void SetFormMinMaxSize()
        {
            // Windows Forms resizes the form into any new Minimum/Maximum range, so calling this
            // alone is enough to shrink the form to 140 on collapse.
            if (this.expandedDetails)
            {
                this.MinimumSize = new System.Drawing.Size(CollapsedMinimumWidth, ExpandedMinimumHeight);
                this.MaximumSize = new System.Drawing.Size(CollapsedMaximumWidth, ExpandedMaximumHeight);
            }
            else
            {
                this.MinimumSize = new System.Drawing.Size(CollapsedMinimumWidth, CollapsedMinimumHeight);
                this.MaximumSize = new System.Drawing.Size(CollapsedMaximumWidth, CollapsedMaximumHeight);
            }
        }

        /// <summary>
        /// Sets the image and text shown
        /// </summary>
        void SetImageAndText()
        {
            StringBuilder sb = new StringBuilder();

            // Only the failed count chooses the branch. With 3 failed, the error image and a count
            // of 3 are shown. With 0 failed, the success text reports the Group count, whatever it
            // is.
            int groupOperations = this.validationList.GetValidationsByState(ValidationResultEnum.Group).Count;
            int errorOperations = this.validationList.GetValidationsByState(ValidationResultEnum.ValidationFailed).Count;

            if (errorOperations > 0)
            {
                this.picImage.Image = Resources.Error;
                sb.AppendLine(Resources.strUnableToPerformTheOperation + ".");
                // ToTitleCase capitalizes each word of the lead-in phrase, and the formatted
                // sentence is appended directly after it with no separator added.
                sb.Append(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Resources.strThereHaveBeen));
                sb.Append(
                   string.Format(
                       CultureInfo.CurrentCulture,
                       Resources.strThereHaveBeen0ErrorsInTheValidationPhase,
                       errorOperations.ToString(CultureInfo.CurrentCulture)));
            }
            else
            {
                this.picImage.Image = Resources.Success;
                sb.AppendLine(Resources.strTheOperationWasSuccessful + ".");
                sb.Append(CultureInfo.CurrentCulture.TextInfo.ToTitleCase(Resources.strThereHaveBeen));
                sb.Append(
                    string.Format(
                        CultureInfo.CurrentCulture,
                        Resources.strThereHaveBeen0operations,
                        groupOperations.ToString(CultureInfo.CurrentCulture)));
            }

            // The summary is plain text; AppendLine puts the result line and the count sentence on
            // separate lines.
            this.txtValidationSummary.Text = sb.ToString();
        }

        #endregion

        #region event handler

        /// <summary>
        /// Shows/Hide the details section of the form
        /// </summary>
        /// <param name="sender">Object that invokes the method</param>
        /// <param name="e">EventArgs</param>
        private void ShowHideButton_Click(object sender, EventArgs e)
        {
            if (this.expandedDetails)
            {
                // The chained assignment clears the flag first and then hides the grid and the
                // separator with the same false value.
                this.Separator.Visible = this.validationGrid.Visible = this.expandedDetails = false;
                // The height has to be saved before SetFormMinMaxSize clamps it to 140; doing it
                // in the other order would store 140.
                this.expandedFormHeight = this.Height;
                this.SetFormMinMaxSize();
            }
            else
            {
                this.Separator.Visible = this.validationGrid.Visible = this.expandedDetails = true;
                this.SetFormMinMaxSize();
                // On the first expand expandedFormHeight is still 0. The limits were just set
                // above, so the 0 is clamped to ExpandedMinimumHeight (300). Later expands restore
                // the last expanded height, kept within 300..800.
                this.Height = this.expandedFormHeight;
            }

            // The caption is refreshed after the flag changes, so it always describes the next
            // action.
            this.SetButtonText();
        }

        /// <summary>
        /// Destroys OcForm components
        /// </summary>
        /// <param name="disposing">Indicates if disposing</param>
        protected override void Dispose(bool disposing)
        {
            // Only the designer container is disposed here; the base class then disposes the form
            // and its controls.
            if (disposing && (components != null))
            {
                components.Dispose();
            }
            base.Dispose(disposing);
        }

        #region Component Designer generated code

        /// <summary>
        /// Required method for Designer support - do not modify
        /// the contents of this method with the code editor.
        /// </summary>
        private void InitializeComponent()
        {
            System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ValidationResults));
            this.showHideButton = new System.Windows.Forms.Button();
            this.txtValidationSummary = new System.Windows.Forms.TextBox();
            this.picImage = new System.Windows.Forms.PictureBox();
            this.Separator = new System.Windows.Forms.Label();
            this.validationGrid = new Zalnonor.SpatialManager.WinApp.Base.UI.ValidationGrid();
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).BeginInit();
            this.SuspendLayout();
            // 
            // showHideButton
            // 
            resources.ApplyResources(this.showHideButton, "bthShowHide");
            this.showHideButton.Name = "bthShowHide";
            this.showHideButton.UseVisualStyleBackColor = true;
            this.showHideButton.Click += new System.EventHandler(this.ShowHideButton_Click);
            // 
            // txtValidationSummary
            // 
            resources.ApplyResources(this.txtValidationSummary, "txtValidationSummary");
            this.txtValidationSummary.BackColor = System.Drawing.SystemColors.Control;
            this.txtValidationSummary.BorderStyle = System.Windows.Forms.BorderStyle.None;
            this.txtValidationSummary.Name = "txtValidationSummary";
            // 
            // picImage
            // 
            resources.ApplyResources(this.picImage, "picImage");
            this.picImage.Image = global::Zalnonor.SpatialManager.WinApp.Properties.Resources.Success;
            this.picImage.Name = "picImage";
            this.picImage.TabStop = false;
            // 
            // Separator
            // 
            resources.ApplyResources(this.Separator, "Separator");
            this.Separator.BorderStyle = System.Windows.Forms.BorderStyle.Fixed3D;
            this.Separator.Name = "Separator";
            // 
            // validationGrid
            // 
            resources.ApplyResources(this.validationGrid, "validationGrid1");
            this.validationGrid.MinimumSize = new System.Drawing.Size(250, 50);
            this.validationGrid.Name = "validationGrid1";
            this.validationGrid.LoadValidations(null);
            // 
            // ValidationResults
            // 
            resources.ApplyResources(this, "$this");
            this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
            this.Controls.Add(this.Separator);
            this.Controls.Add(this.picImage);
            this.Controls.Add(this.txtValidationSummary);
            this.Controls.Add(this.validationGrid);
            this.Controls.Add(this.showHideButton);
            this.MaximizeBox = false;
            this.MinimizeBox = false;
            this.Name = "ValidationResults";
            this.ShowIcon = false;
            this.ShowInTaskbar = false;
            this.TopMost = true;
            ((System.ComponentModel.ISupportInitialize)(this.picImage)).EndInit();
            this.ResumeLayout(false);
            this.PerformLayout();

        }

        #endregion

        #endregion
    }
}
