/*
 * Modal dialog where the user picks one feature class from a data sources browser tree. Each tree
 * selection goes through OnAfterSelect, which decides whether the node counts as a feature class,
 * enables OK only then, and has ReadSelectedFeatureClass cache the connection, schema, feature
 * class name, reference type and owner id. After the dialog closes, the caller reads those getters
 * or calls BuildSelectionInfo, which packs them into a LayerSourceInfo shaped by the node's owner:
 * a shortcut, a user data source or a bare file. Cancel clears the selection.
 */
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
	private Guid _ownerId;
	private ConnectionReferenceTypes _referenceType;
	private string _schema;
	private IFeatureClassNode _selectedFeatureClass;
	private ShortCutNode _selectedShortcut;

	private IContainer components;

	private DataSourcesBrowser dataSourcesBrowser;
	private Button m_btnCancel;
	private Button m_btnOk;
	private Label m_lblInstructions;

	internal DataSourceSelectionForm(Manager providerManager, UserDataSourceCollection userDataSources,
		ShortcutCollection shortcuts, string instructions) {
		// Controls must exist before the license check, because the check throws and the controls
		// are configured right after it.
		this.InitializeComponent();
		if (!LicenseGuard.IsLicensed()) {
			throw LicenseGuard.CreateLicenseException();
		}
		m_lblInstructions.Text = instructions;
		// OK stays disabled until OnAfterSelect sees a usable feature class, so the dialog cannot
		// return OK with nothing selected.
		m_btnOk.Enabled = false;
		// Replaces the designer value set in InitializeComponent, which turns the context menu on.
		this.dataSourcesBrowser.CanHasContextMenu = false;
		this.dataSourcesBrowser.ProviderManager = providerManager;
		this.dataSourcesBrowser.ShowMyComputer = true;
		this.dataSourcesBrowser.ShortCuts = shortcuts;
		this.dataSourcesBrowser.UserDataSources = userDataSources;
		this.dataSourcesBrowser.TreeView.AfterSelect += OnAfterSelect;
	}

	internal Connection GetSelectedConnection() {
		return _connection;
	}

	internal string GetFeatureClassName() {
		return _featureName;
	}

	internal Guid GetOwnerId() {
		return _ownerId;
	}

	internal ConnectionReferenceTypes GetReferenceType() {
		return _referenceType;
	}

	internal string GetSchemaName() {
		return _schema;
	}

	/// <summary>
	/// Assumes a feature class is selected; GetSelectedNode is dereferenced below without a null
	/// check. The connection comes only from file-backed nodes cast to FileConnection and stays
	/// null for other node kinds.
	/// </summary>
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
		// An owner is tested as a shortcut first, so the shortcut branch below wins over the user
		// data source branch.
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
			// The shortcut branch stores the file name relative to the shortcut path and reads the
			// node's connection parameters, so it needs a non-null file connection.
			info.SetFileName(shortcut.GetRelativePath(connection));
			info.SetParametersText(connection.Parameters.ToString());
		} else if (userDataSource != null) {
			// For a user data source the connection and parameters come from the data source
			// itself, not from the selected node.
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
		// If no branch matched, the info is returned with only its constructor defaults.
		return info;
	}

	internal IFeatureClassNode GetSelectedNode() {
		return _selectedFeatureClass;
	}

	internal ShortCutNode GetSelectedShortcutNode() {
		return _selectedShortcut;
	}

	/// <summary>
	/// Starts from FilePath and an empty owner id, then lets the owner override both. An owner that
	/// is neither a shortcut nor a user data source still supplies its id while the type stays
	/// FilePath.
	/// </summary>
	private void ReadSelectedFeatureClass() {
		this._referenceType = ConnectionReferenceTypes.FilePath;
		this._ownerId = Guid.Empty;
		FeatureClassFileNode fileNode = this._selectedFeatureClass as FeatureClassFileNode;
		if (this._selectedFeatureClass.Owner != null) {
			if (this._selectedFeatureClass.Owner is Shortcut) {
				this._referenceType = ConnectionReferenceTypes.Shortcut;
			} else if (this._selectedFeatureClass.Owner is UserDataSource) {
				this._referenceType = ConnectionReferenceTypes.UserDataSource;
			}
			this._ownerId = this._selectedFeatureClass.Owner.Id;
		}
		// A file connection is opened only if it was closed, so its first schema and feature class
		// can be read, then closed again; a connection that was already open stays open.
		if (fileNode != null) {
			ConnectionState state = fileNode.Connection.State;
			if (state == ConnectionState.Closed) {
				fileNode.Connection.Open();
			}
			this._connection = fileNode.Connection;
			this._schema = fileNode.Connection.Schemas[0].Name;
			this._featureName = fileNode.Connection.Schemas[0].FeatureClasses[0].Name;
			if (state == ConnectionState.Closed) {
				fileNode.Connection.Close();
			}
		}
		// A feature class node already carries its schema and feature class, so no connection is
		// opened here.
		FeatureClassNode featureClassNode = this._selectedFeatureClass as FeatureClassNode;
		if (featureClassNode != null) {
			this._connection = featureClassNode.Connection;
			this._schema = featureClassNode.Schema.Name;
			this._featureName = featureClassNode.FeatureClass.Name;
		}
	}

	private void OnCancelClick(object sender, EventArgs e) {
		// Clearing the selection lets callers see that nothing was chosen; the button's Cancel
		// result is set in InitializeComponent.
		this._selectedFeatureClass = null;
		this._selectedShortcut = null;
		this.Close();
	}

	private void OnOkClick(object sender, EventArgs e) {
		this.DialogResult = DialogResult.OK;
		this.Close();
	}

	private void OnAfterSelect(object sender, TreeViewEventArgs e) {
		UserDataSourceNode selectedUserDataSource = e.Node as UserDataSourceNode;

		if (selectedUserDataSource != null) {
			// A user data source node is turned into a feature class node so both kinds follow the
			// same path.
			this._selectedFeatureClass = selectedUserDataSource.AsFeatureClassNode();
		} else {
			this._selectedFeatureClass = e.Node as IFeatureClassNode;
		}
		FileNode fileNode = e.Node as FileNode;
		// File nodes whose provider reports feature class support are not selectable here, so OK
		// stays disabled for them.
		if ((fileNode != null) && fileNode.Connection.Provider.Capabilites.SupportsFeatureClasses) {
			this._selectedFeatureClass = null;
		}
		// Every selection event recomputes the button state and cached values, so a later invalid
		// pick disables OK again.
		if (this._selectedFeatureClass != null) {
			m_btnOk.Enabled = true;
			this.ReadSelectedFeatureClass();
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

	/// <summary>
	/// Designer layout. Enter and Esc map to the OK and Cancel buttons, and the browser's provider
	/// manager, shortcuts and data sources left null here are filled in by the constructor.
	/// </summary>
	private void InitializeComponent() {
		ComponentResourceManager resources = new ComponentResourceManager(typeof(DataSourceSelectionForm));
		this.m_btnCancel = new Button();
		this.m_btnOk = new Button();
		this.dataSourcesBrowser = new DataSourcesBrowser();
		this.m_lblInstructions = new Label();
		this.SuspendLayout();

		resources.ApplyResources(this.m_btnCancel, "m_btnCancel");
		this.m_btnCancel.DialogResult = DialogResult.Cancel;
		this.m_btnCancel.Name = "m_btnCancel";
		this.m_btnCancel.UseVisualStyleBackColor = true;
		this.m_btnCancel.Click += new EventHandler(this.OnCancelClick);

		resources.ApplyResources(this.m_btnOk, "m_btnOk");
		this.m_btnOk.Name = "m_btnOk";
		this.m_btnOk.UseVisualStyleBackColor = true;
		this.m_btnOk.Click += new EventHandler(this.OnOkClick);

		resources.ApplyResources(this.dataSourcesBrowser, "dataSourcesBrowser1");
		this.dataSourcesBrowser.ShowDirectImportExportActions = true;
		this.dataSourcesBrowser.CanHasContextMenu = true;
		this.dataSourcesBrowser.DefaultOpenMode = DefaultOpenModeEnum.Normal;
		this.dataSourcesBrowser.FeatureViewerOpened = false;
		this.dataSourcesBrowser.LoadMode = LoadModeEnum.Normal;
		this.dataSourcesBrowser.Name = "dataSourcesBrowser1";
		this.dataSourcesBrowser.ProviderManager = null;
		this.dataSourcesBrowser.ShortCuts = null;
		this.dataSourcesBrowser.ShowMyComputer = true;
		this.dataSourcesBrowser.SourcesToShowByAccess = SourcesCapabilitiesAccess.Nothing;
		this.dataSourcesBrowser.UserDataSources = null;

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
		this.Controls.Add(this.dataSourcesBrowser);
		this.MaximizeBox = false;
		this.MinimizeBox = false;
		this.Name = "BrowseForFeatureClassForm";
		this.ShowIcon = false;
		this.ShowInTaskbar = false;
		this.ResumeLayout(false);
	}
}
