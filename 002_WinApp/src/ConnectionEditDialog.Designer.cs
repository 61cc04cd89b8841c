using System;
using System.ComponentModel;
using System.Drawing;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.SpatialManager.Common.UI.Controls;
using System.Windows.Forms;

internal sealed class ConnectionEditDialog : Zalnonor.Common.UI.Forms.OcForm {
    private bool connectionChanged;
    private Zalnonor.DotNetMap.Data.Providers.Connection connection;
    private string schemaName;
    private string featureClassName;
    private System.ComponentModel.IContainer components;
    private System.Windows.Forms.Button cancelButton;
    private System.Windows.Forms.Button okButton;
    private Zalnonor.SpatialManager.Common.UI.Controls.CnnParamWithTest connectionParameters;

    internal ConnectionEditDialog(Zalnonor.DotNetMap.Data.Providers.Connection connection, String schemaName, String featureClassName) {
        InitializeComponent();
        if (!LicenseGuard.IsLicensed()) {
            throw LicenseGuard.CreateLicenseException();
        }
        this.connection = connection;
        this.schemaName = schemaName;
        this.featureClassName = featureClassName;
    }

    internal bool HasConnectionChanged() {
        return connectionChanged;
    }

    internal Zalnonor.DotNetMap.Data.Providers.Connection GetConnection() {
        return connection;
    }

    void okButton_Click(object obj, EventArgs args) {
        if (connectionParameters.TestParameters(false)) {
            connectionChanged = true;
            connectionParameters.SaveConnectionProperties();
            connection = connectionParameters.Connection;
            Close();
        }
    }

    void cancelButton_Click(object obj, EventArgs args) {
        Close();
    }

    void ConnectionEditDialog_Load(object obj, EventArgs args) {
        connectionParameters.Connection = connection;
        connectionParameters.SchemaName = schemaName;
        connectionParameters.FeatureClassName = featureClassName;
        connectionChanged = false;
    }

    protected override void Dispose(bool disposing) {
        if (disposing && components != null) {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    void InitializeComponent() {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ConnectionEditDialog));
        this.cancelButton = new System.Windows.Forms.Button();
        this.okButton = new System.Windows.Forms.Button();
        this.connectionParameters = new Zalnonor.SpatialManager.Common.UI.Controls.CnnParamWithTest();
        this.SuspendLayout();
        // 
        // cancelButton
        // 
        resources.ApplyResources(this.cancelButton, "gmq");
        this.cancelButton.Name = "gmq";
        this.cancelButton.UseVisualStyleBackColor = true;
        this.cancelButton.Click += new System.EventHandler(this.cancelButton_Click);
        // 
        // okButton
        // 
        resources.ApplyResources(this.okButton, "gmr");
        this.okButton.Name = "gmr";
        this.okButton.UseVisualStyleBackColor = true;
        this.okButton.Click += new System.EventHandler(this.okButton_Click);
        // 
        // connectionParameters
        // 
        resources.ApplyResources(this.connectionParameters, "gms");
        this.connectionParameters.Connection = null;
        this.connectionParameters.FeatureClassName = "";
        this.connectionParameters.Name = "gms";
        this.connectionParameters.SchemaName = "";
        this.connectionParameters.SourceFields = null;
        this.connectionParameters.SourceName = null;
        // 
        // ConnectionEditDialog
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.connectionParameters);
        this.Controls.Add(this.okButton);
        this.Controls.Add(this.cancelButton);
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "ev";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.Load += new System.EventHandler(this.ConnectionEditDialog_Load);
        this.ResumeLayout(false);
    }
}
