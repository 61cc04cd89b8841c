using System;
using Zalnonor.Common.UI;
using System.ComponentModel;
using System.Windows.Forms;
using Zalnonor.DotNetMap.Data;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.SpatialManager.DataSources.UI.Controls;
using System.IO;
using Zalnonor.SpatialManager.Common;
using Zalnonor.Common.UI.Forms;
using Shortcut = Zalnonor.SpatialManager.DataSources.Shortcut;

internal sealed class DataSourceSelectionForm : OcForm {
	private Connection _connection;
	private string _featureName;
	private Guid _id;
	private ConnectionReferenceTypes _referenceType;
	private string _schema;
	private IFeatureClassNode _selectedFeatureClass;
	private ShortCutNode _selectedShortcut;

	private IContainer components;

	private DataSourcesBrowser dataSourcesBrowser1;
	private Button m_btnCancel;
	private Button m_btnOk;
	private Label m_lblInstructions;

	internal DataSourceSelectionForm(Manager providerManager, UserDataSourceCollection userDataSources,
		ShortcutCollection shortcuts, string instructions) {
		this.InitializeComponent();
		if (!LicenseGuard.IsLicensed()) {
			throw LicenseGuard.CreateLicenseException();
		}
		m_lblInstructions.Text = instructions;
		m_btnOk.Enabled = false;
		this.dataSourcesBrowser1.CanHasContextMenu = false;
		this.dataSourcesBrowser1.ProviderManager = providerManager;
		this.dataSourcesBrowser1.ShowMyComputer = true;
		this.dataSourcesBrowser1.ShortCuts = shortcuts;
		this.dataSourcesBrowser1.UserDataSources = userDataSources;
		this.dataSourcesBrowser1.TreeView.AfterSelect += OnAfterSelect;
	}

	internal Connection GetSelectedConnection() {
		return _connection;
	}

	internal string GetFeatureClassName() {
		return _featureName;
	}

	internal Guid GetOwnerId() {
		return _id;
	}

	internal ConnectionReferenceTypes GetReferenceType() {
		return _referenceType;
	}

	internal string GetSchemaName() {
		return _schema;
	}

	internal LayerSourceInfo BuildSelectionInfo() {
		FeatureClassNode featureClassNode = this.GetSelectedNode() as FeatureClassNode;
		FeatureClassFileNode featureClassFileNode = this.GetSelectedNode() as FeatureClassFileNode;
		FileConnection connection = null;
		if (featureClassNode != null) {
			connection = featureClassNode.Connection as FileConnection;
		} else if (featureClassFileNode != null) {
			connection = featureClassFileNode.Connection as FileConnection;
		}

		UserDataSource userDataSource = null;
		Shortcut shortcut = null;
		if (this.GetSelectedNode().Owner != null) {
			userDataSource = this.GetSelectedNode().Owner as UserDataSource;
			shortcut = this.GetSelectedNode().Owner as Shortcut;
		}

		LayerSourceInfo info = new LayerSourceInfo();
		if (shortcut != null) {
			info.SetReferenceType(ConnectionReferenceTypes.Shortcut);
			info.SetShortcutId(shortcut.Id);
			info.SetShortcutName(shortcut.Name);
			info.SetDataSourceId(Guid.Empty);
			info.SetConnection(connection);
			info.SetFeatureClassName(this.GetFeatureClassName());
			info.SetSchemaName(this.GetSchemaName());
			info.SetDirectoryPath(shortcut.Path);
			info.SetFileName(shortcut.GetRelativePath(connection));
			info.SetParametersText(connection.Parameters.ToString());
		} else if (userDataSource != null) {
			info.SetConnection(userDataSource.Connection);
			info.SetConnectionString(userDataSource.ConnectionString);
			info.SetDataSourceId(userDataSource.Id);
			info.SetDataSourceName(userDataSource.Name);
			info.SetShortcutId(Guid.Empty);
			info.SetReferenceType(ConnectionReferenceTypes.UserDataSource);
			info.SetFeatureClassName(this.GetFeatureClassName());
			info.SetSchemaName(this.GetSchemaName());
			info.SetParametersText(userDataSource.Connection.Parameters.ToString());
		} else if (featureClassFileNode != null || featureClassNode != null) {
			info.SetReferenceType(ConnectionReferenceTypes.FilePath);
			info.SetShortcutId(Guid.Empty);
			info.SetDataSourceId(Guid.Empty);
			info.SetConnection(connection);
			info.SetFeatureClassName(this.GetFeatureClassName());
			info.SetDirectoryPath(Path.GetDirectoryName(connection.ConnectionFileName));
			info.SetFileName(Path.GetFileName(connection.ConnectionFileName));
			info.SetSchemaName(this.GetSchemaName());
		}
		return info;
	}

	internal IFeatureClassNode GetSelectedNode() {
		return _selectedFeatureClass;
	}

	internal ShortCutNode GetSelectedShortcutNode() {
		return _selectedShortcut;
	}

	private void SetCallInfo() {
		this._referenceType = ConnectionReferenceTypes.FilePath;
		this._id = Guid.Empty;
		FeatureClassFileNode f = this._selectedFeatureClass as FeatureClassFileNode;
		if (this._selectedFeatureClass.Owner != null) {
			if (this._selectedFeatureClass.Owner is Shortcut) {
				this._referenceType = ConnectionReferenceTypes.Shortcut;
			} else if (this._selectedFeatureClass.Owner is UserDataSource) {
				this._referenceType = ConnectionReferenceTypes.UserDataSource;
			}
			this._id = this._selectedFeatureClass.Owner.Id;
		}
		if (f != null) {
			ConnectionState state = f.Connection.State;
			if (state == ConnectionState.Closed) {
				f.Connection.Open();
			}
			this._connection = f.Connection;
			this._schema = f.Connection.Schemas[0].Name;
			this._featureName = f.Connection.Schemas[0].FeatureClasses[0].Name;
			if (state == ConnectionState.Closed) {
				f.Connection.Close();
			}
		}
		FeatureClassNode fcOther = this._selectedFeatureClass as FeatureClassNode;
		if (fcOther != null) {
			this._connection = fcOther.Connection;
			this._schema = fcOther.Schema.Name;
			this._featureName = fcOther.FeatureClass.Name;
		}
	}

	private void Button1Click(object sender, EventArgs e) {
		this._selectedFeatureClass = null;
		this._selectedShortcut = null;
		this.Close();
	}

	private void Button2Click(object sender, EventArgs e) {
		this.DialogResult = DialogResult.OK;
		this.Close();
	}

	private void OnAfterSelect(object sender, TreeViewEventArgs e) {
		UserDataSourceNode selectedUserDataSource = e.Node as UserDataSourceNode;

		if (selectedUserDataSource != null) {
			this._selectedFeatureClass = selectedUserDataSource.AsFeatureClassNode();
		} else {
			this._selectedFeatureClass = e.Node as IFeatureClassNode;
		}
		FileNode owner = e.Node as FileNode;
		if ((owner != null) && owner.Connection.Provider.Capabilites.SupportsFeatureClasses) {
			this._selectedFeatureClass = null;
		}
		if (this._selectedFeatureClass != null) {
			m_btnOk.Enabled = true;
			this.SetCallInfo();
		} else {
			m_btnOk.Enabled = false;
		}
	}

	protected override void Dispose(bool disposing) {
		if (disposing && (this.components != null)) {
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent() {
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DataSourceSelectionForm));
		this.m_btnCancel = new Button();
		this.m_btnOk = new Button();
		this.dataSourcesBrowser1 = new DataSourcesBrowser();
		this.m_lblInstructions = new Label();
		this.SuspendLayout();

		resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
		this.m_btnCancel.DialogResult = DialogResult.Cancel;
		this.m_btnCancel.Name = "m_btnCancel";
		this.m_btnCancel.UseVisualStyleBackColor = true;
		this.m_btnCancel.Click += new EventHandler(this.Button1Click);

		resources.ApplyResources(this.m_btnOk, "m_btnOk");
		this.m_btnOk.Name = "m_btnOk";
		this.m_btnOk.UseVisualStyleBackColor = true;
		this.m_btnOk.Click += new EventHandler(this.Button2Click);

		resources.ApplyResources(this.dataSourcesBrowser1, "dataSourcesBrowser1");
		this.dataSourcesBrowser1.ShowDirectImportExportActions = true;
		this.dataSourcesBrowser1.CanHasContextMenu = true;
		this.dataSourcesBrowser1.DefaultOpenMode = DefaultOpenModeEnum.Normal;
		this.dataSourcesBrowser1.FeatureViewerOpened = false;
		this.dataSourcesBrowser1.LoadMode = LoadModeEnum.Normal;
		this.dataSourcesBrowser1.Name = "dataSourcesBrowser1";
		this.dataSourcesBrowser1.ProviderManager = null;
		this.dataSourcesBrowser1.ShortCuts = null;
		this.dataSourcesBrowser1.ShowMyComputer = true;
		this.dataSourcesBrowser1.SourcesToShowByAccess = SourcesCapabilitiesAccess.Nothing;
		this.dataSourcesBrowser1.UserDataSources = null;

		resources.ApplyResources(this.m_lblInstructions, "m_lblInstructions");
		this.m_lblInstructions.AutoEllipsis = true;
		this.m_lblInstructions.Name = "m_lblInstructions";

		this.AcceptButton = this.m_btnOk;
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Font;
		this.CancelButton = this.m_btnCancel;
		this.Controls.Add(this.m_lblInstructions);
		this.Controls.Add(this.m_btnOk);
		this.Controls.Add(this.m_btnCancel);
		this.Controls.Add(this.dataSourcesBrowser1);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "BrowseForFeatureClassForm";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.ResumeLayout(false);
	}
}
