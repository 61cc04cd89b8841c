/// <summary>
/// Represents the FeatureToolCustomOptionsForm.
/// </summary>
public sealed class GisToolsDialog : System.Windows.Forms.Form
{
    /// <summary>
    /// The feature tool options control
    /// </summary>
   Zalnonor.DotNetMap.UI.Forms.GisToolsCustomOptions m_featureToolOptionsControl;
    /// <summary>
    /// The map workspace
    /// </summary>
   MapWorkspaceControl m_workspace;
    /// <summary>
    /// The resize multiplier
    /// </summary>
   double m_resizeMultiplier = 3;

   #region Public Constructors 

   /// <summary>
   /// Initializes a new instance of the <see cref="GisToolsDialog"/> 
   /// class.
   /// </summary>
   /// <param name="workspace">The <see cref="MapWorkspaceControl"/> instance 
   /// that describes the feature source context.</param>
   /// <param name="operation">The tool operation.</param>
   public GisToolsDialog(
       MapWorkspaceControl workspace,
       Zalnonor.DotNetMap.UI.Forms.GisToolOperationEnum operation)
   {
      InitializeComponent();

      this.m_headerControl.AppName = Zalnonor.SpatialManager.Common.ApplicationNames.None;
      this.m_headerControl.SectionImage = Zalnonor.SpatialManager.Common.UI.Controls.AppHeader.SectionImageType.FeatureTool;

      this.m_workspace = workspace;

      // The picker calls back whenever the chosen source changes, so the custom options can
      // refresh their field list.
      this.m_sourcePickerControl.QueryChanged += new System.EventHandler<System.EventArgs>(OnSetToolInputFeatureLayer);

      // The preview is bound to the requested operation once, at construction. Later calls do not
      // change it.
      this.m_Preview.SetOperation(operation);


   }
   #endregion

   #region Public Methods
   /// <summary>
   /// The event handler to the <see cref="Zalnonor.DotNetMap.UI.Forms.GisToolsCustomOptions"/>.
   /// </summary>
   /// <param name="FeatureToolOptionsControl">The provided control.</param>
   public void SetCustomOptions(Zalnonor.DotNetMap.UI.Forms.GisToolsCustomOptions FeatureToolOptionsControl)
   {
      // A null control is ignored. The features group then stays as it is, and OnFormLoad hides it
      // and shrinks the form.
      if (FeatureToolOptionsControl!=null)
      {
         m_featureToolOptionsControl = FeatureToolOptionsControl;
         m_featuresGroup.Visible = true;
         // The group is made visible before the control is added, so OnFormLoad sees a non-null
         // control and keeps the group.
         m_featuresGroup.Controls.Add(FeatureToolOptionsControl);
         m_featureToolOptionsControl.Dock = System.Windows.Forms.DockStyle.Fill;
         // This overrides any bold style inherited from the host font and keeps the family and
         // size.
         FeatureToolOptionsControl.Font = new System.Drawing.Font(FeatureToolOptionsControl.Font, System.Drawing.FontStyle.Regular);
      }
   }
   /// <summary>
   /// Returns the <see cref="Zalnonor.DotNetMap.UI.Forms.GisToolsCustomOptions"/>
   /// </summary>
   /// <returns>Returns the <see cref="Zalnonor.DotNetMap.UI.Forms.GisToolsCustomOptions"/>.</returns>
   public Zalnonor.DotNetMap.UI.Forms.GisToolsCustomOptions GetCustomOptions()
   {
      return m_featureToolOptionsControl;
   }
   /// <summary>
   /// Returns the ResizeMultiplier
   /// </summary>
   /// <returns>Returns the ResizeMultiplier.</returns>
   public double GetResizeMultiplier()
   {
        // Multiplier 3 is the neutral value. OnFormLoad divides the group height by 3 before
        // applying it.
        return m_resizeMultiplier;
   }
   /// <summary>
   /// Sets the ResizeMultiplier
   /// </summary>
   /// <param name="multiplier">The ResizeMultiplier.</param>
   public void SetResizeMultiplier(double multiplier)
   {
      // This takes effect only if it is called before the form loads, because the height is
      // computed once in OnFormLoad.
      m_resizeMultiplier = multiplier;  
   }


   /// <summary>
   /// Set the layers
   /// </summary>
   /// <param name="selectedLayers">The selected layers.</param>
   public void SetLayers(System.Collections.ObjectModel.ReadOnlyCollection<Zalnonor.DotNetMap.Map.Layers.FeatureLayer> selectedLayers)
   {
       this.m_sourcePickerControl.SetSourceLayers(selectedLayers);
   }

   /// <summary>
   /// Returns the Layer Source Type.
   /// </summary>
   /// <returns>Returns the FeatureSource.</returns>
   public FieldSelector2.FeatureSource GetSelectionMode()
   {
       return m_sourcePickerControl.SourceLayerOption;
   }
   /// <summary>
   /// Returns the Feature Source Name
   /// </summary>
   /// <returns>Returns the Feature Source Name</returns>
   public string GetSelectedLayerName()
   {
       return m_sourcePickerControl.SelectedLayerName;
   }

   /// <summary>
   /// Sets whether the selection is available
   /// </summary>
   /// <param name="available">Whether the selection is available.</param>
   public void SetSelectionAvailable(bool available)
   {
       this.m_sourcePickerControl.EnableSelectionOption(available);
   }

   #endregion

   #region Private Methods

   #region Event Handlers
   /// <summary>
   /// Handles the SetToolSourceLayer event.
   /// </summary>
   /// <param name="sender">The sender object.</param>
   /// <param name="e">The EventArgs.</param>
   private void OnSetToolInputFeatureLayer(object sender, System.EventArgs e)
   {
       // Without a custom options control there is nowhere to push field lists, so source changes
       // are ignored.
       if (m_featureToolOptionsControl != null)
       {
           // For the active layer, the fields come from a table built from the workspace's current
           // selection.
           if (this.m_sourcePickerControl.SourceLayerOption == FieldSelector2.FeatureSource.SelectedFeatures)
           {
               this.m_featureToolOptionsControl.SetFields = m_workspace.CreateSelectedTable().Fields;
           }
           else
           {
               string sourceName = this.m_sourcePickerControl.SelectedLayerName;
               // An empty source name leaves the previously set fields unchanged.
               if (!string.IsNullOrEmpty(sourceName))
               {
                   ConnectedLayer source = m_workspace.FindSourceByName(sourceName);
                   // The layer's FeatureTable is cast to the concrete FeatureTable type to reach
                   // its Fields.
                   this.m_featureToolOptionsControl.SetFields = ((Zalnonor.DotNetMap.Data.Features.FeatureTable)source.GetLayer().FeatureTable).Fields;
               }
           }
       }
   }
   /// <summary>
   /// Represents the Ok Button Click event.
   /// </summary>
   /// <param name="sender">The sender of the event.</param>
   /// <param name="e">An <see cref="System.EventArgs"/> that contains 
   /// the event data.</param>
   private void OnOkButtonClick(object sender, System.EventArgs e)
   {
      this.DialogResult = System.Windows.Forms.DialogResult.OK;
      this.Close();
   }
   /// <summary>
   /// Represents the Cancel Button Click event.
   /// </summary>
   /// <param name="sender">The sender of the event.</param>
   /// <param name="e">An <see cref="System.EventArgs"/> that contains 
   /// the event data.</param>
   private void OnCancelButtonClick(object sender, System.EventArgs e)
   {
      this.DialogResult = System.Windows.Forms.DialogResult.Cancel;
      this.Close();
   }

   /// <summary>
   /// Handles the Load event of the GisToolsDialog control.
   /// </summary>
   /// <param name="sender">The source of the event.</param>
   /// <param name="e">The <see cref="System.EventArgs"/> instance containing the event data.</param>
   private void OnFormLoad(object sender, System.EventArgs e)
   {
       int heightChange = 0;
       if (this.m_featureToolOptionsControl == null)
       {
           // With no options control, the group's full height is removed from the form and the
           // group is hidden.
           heightChange = -m_featuresGroup.Height;
           this.m_featuresGroup.Visible = false;
       }
       else
       {

           heightChange = m_featuresGroup.Height;
           // The group is scaled by multiplier/3 and only the difference is added. For example, a
           // height of 90 with multiplier 3 gives 90-90 = 0, and with multiplier 6 gives 180-90 =
           // +90 pixels.
           heightChange = (int)(m_featuresGroup.Height / 3d * m_resizeMultiplier) - heightChange;
       }
       // The form grows or shrinks by the computed delta while the group keeps its own height.
       this.Height = this.Height + heightChange;
   }

   #endregion

  #region Protected Methods 

   /// <summary>
   /// Release unmanaged resources.
   /// </summary>
   protected override void Dispose( bool disposing )
   {
      if( disposing && (components != null) )
      {
         components.Dispose();
      }
      base.Dispose( disposing );
   }


   #endregion

  #region Windows Form Designer generated code

   private void InitializeComponent()
   {
       System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GisToolsDialog));
       this.m_cancelButton = new System.Windows.Forms.Button();
       this.m_okButton = new System.Windows.Forms.Button();
       this.m_featuresGroup = new System.Windows.Forms.GroupBox();
       this.m_Preview = new Zalnonor.DotNetMap.UI.Forms.GisToolsPreview();
       this.m_headerControl = new Zalnonor.SpatialManager.Common.UI.Controls.AppHeader();
       this.m_sourcePickerControl = new FieldSelector2();
       this.SuspendLayout();
       // 
       // m_cancelButton
       // 
       resources.ApplyResources(this.m_cancelButton, "m_cancelButton");
       this.m_cancelButton.DialogResult = System.Windows.Forms.DialogResult.Cancel;
       this.m_cancelButton.Name = "m_cancelButton";
       this.m_cancelButton.UseVisualStyleBackColor = true;
       this.m_cancelButton.Click += new System.EventHandler(this.OnCancelButtonClick);
       // 
       // m_okButton
       // 
       resources.ApplyResources(this.m_okButton, "m_okButton");
       this.m_okButton.Name = "m_okButton";
       this.m_okButton.UseVisualStyleBackColor = true;
       this.m_okButton.Click += new System.EventHandler(this.OnOkButtonClick);
       // 
       // m_featuresGroup
       // 
       resources.ApplyResources(this.m_featuresGroup, "m_featuresGroup");
       this.m_featuresGroup.Name = "m_featuresGroup";
       this.m_featuresGroup.TabStop = false;
       // 
       // m_Preview
       // 
       resources.ApplyResources(this.m_Preview, "m_Preview");
       this.m_Preview.Name = "m_Preview";
       // 
       // m_headerControl
       // 
       resources.ApplyResources(this.m_headerControl, "m_headerControl");
       this.m_headerControl.Name = "m_headerControl";
       // 
       // m_sourcePickerControl
       // 
       resources.ApplyResources(this.m_sourcePickerControl, "m_sourcePickerControl");
       this.m_sourcePickerControl.Name = "m_sourcePickerControl";
       // 
       // GisToolsDialog
       // 
       this.AcceptButton = this.m_okButton;
       resources.ApplyResources(this, "$this");
       this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
       this.CancelButton = this.m_cancelButton;
       this.Controls.Add(this.m_Preview);
       this.Controls.Add(this.m_featuresGroup);
       this.Controls.Add(this.m_okButton);
       this.Controls.Add(this.m_cancelButton);
       this.Controls.Add(this.m_sourcePickerControl);
       this.Controls.Add(this.m_headerControl);
       this.FormBorderStyle = System.Windows.Forms.FormBorderStyle.FixedDialog;
       this.MaximizeBox = false;
       this.MinimizeBox = false;
       this.Name = "FeatureToolCustomOptionsForm";
       this.ShowIcon = false;
       this.ShowInTaskbar = false;
       this.Load += new System.EventHandler(this.OnFormLoad);
       this.ResumeLayout(false);

   }

   #endregion

   #endregion

   /// <summary>
   /// The private fields
   /// </summary>
#region Private fields 
   private System.Windows.Forms.Button m_cancelButton;
   private System.Windows.Forms.Button m_okButton;
   private System.Windows.Forms.GroupBox m_featuresGroup;
   private Zalnonor.SpatialManager.Common.UI.Controls.AppHeader m_headerControl;
   private Zalnonor.DotNetMap.UI.Forms.GisToolsPreview m_Preview;
   private System.ComponentModel.IContainer components = null;
   private FieldSelector2 m_sourcePickerControl;
#endregion
}
