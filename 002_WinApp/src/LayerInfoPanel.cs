/*
 * Wraps a layer tree and reports details of the layer chosen in it. A tree selection of a new
 * feature layer activates it and may load it into the workspace grid. It also narrows which layers
 * are selectable, moves event subscriptions to the new layer, and raises the selected-layer and
 * show-info notifications. Info builds a keyed property list from the feature layer, its connected
 * copy in the workspace's selected map tab, and that copy's source connection. It also subscribes
 * to the copy so dirty-state changes raise UpdateMyInfo. The Workspace setter follows map-tab
 * switches, so that selecting features of a single layer on the map moves the tree to that layer.
 */
using Zalnonor.DotNetMap.Data;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.SpatialManager.WinApp.Properties;
using Zalnonor.SpatialManager.WinApp.Workspaces;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;

public sealed class LayerInfoPanel : UserControl, IObjectInformation
{
	/// <summary>
	/// The layer whose events are subscribed. It is set only in OnCurrentLayerChanged, from the
	/// tree's selection, so it can lag the tree until that handler has run.
	/// </summary>
	private Layer layer;
	private FeatureGridPanel workspace;
	/// <summary>
	/// The connected layer last subscribed to by Info. It is unsubscribed on the next Info read or
	/// on a map-control change.
	/// </summary>
	private ConnectedLayer currentConnLayer;
	/// <summary>
	/// Read by UpdateMapLayers: All makes every feature layer selectable, any other value only the
	/// selected one.
	/// </summary>
	private SelectionLayerScopeEnum selectionScope;
	/// <summary>
	/// Plain delegate fields, filled through the Add/Remove handler methods below rather than
	/// through event declarations.
	/// </summary>
	private EventHandler selectedLayerChanged;
	private EventHandler treeStructureChanged;
	private System.ComponentModel.IContainer components;
	private LayerControl layerCtrl;

	public LayerInfoPanel()
	{
		this.InitializeComponent();
		// The check runs after the tree is built. When it fails, the constructor throws and no
		// instance reaches the caller.
		if (!LicenseGuard.IsLicensed())
		{
			throw LicenseGuard.CreateLicenseException();
		}
		// Style 1 is the one RefreshFeatureLayerFonts assigns to layers without an external
		// reference, so those layers are drawn in italics.
		this.layerCtrl.SetFontStyle(1, new Font(this.layerCtrl.Font, FontStyle.Italic));
		// Each added node triggers a rescan of every top-level node, not only the new one.
		this.layerCtrl.LayerNodeAdded += new EventHandler<TreeViewEventArgs>(this.layerCtrl_LayerNodeAdded);
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal MapControl CurrentMap
	{
		get
		{
			return this.layerCtrl.CurrentMapControl;
		}
		set
		{
			this.layerCtrl.CurrentMapControl = value;
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal Layer SelectedLayer
	{
		get
		{
			return this.layer;
		}
		set
		{
			// The getter returns the cached field, not the tree. After this setter the field
			// changes only once the tree's AfterSelect handler accepts the layer, so a read
			// straight after a write may return the old layer.
			this.layerCtrl.SelectedLayer = value;
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal bool IsFirstRenderLayerSelected
	{
		get
		{
			// Needs at least one render layer and a selected layer; either missing makes this
			// throw.
			return this.CurrentMap.RenderLayers[0].Id == this.SelectedLayer.Id;
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal bool HasUnsavedChanges
	{
		get
		{
			// Needs Workspace set, and the selected layer present in the map tab's source copies,
			// which are indexed by layer id.
			return this.workspace.SelectedMapTab.CopySources()[this.layer.Id].IsModified();
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal bool IsTopLayerSelected
	{
		get
		{
			// GetTopRenderLayer yields null on an empty list, so this needs at least one render
			// layer and a selected layer.
			return this.GetTopRenderLayer().Id == this.SelectedLayer.Id;
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal FeatureGridPanel Workspace
	{
		get
		{
			return this.workspace;
		}
		set
		{
			// Unhooking the old workspace before hooking the new one keeps at most one
			// subscription, even when the same instance is assigned twice.
			if (this.workspace != null)
			{
				this.workspace.RemoveWorkspaceChanged(new EventHandler<ItemPairEventArgs>(this.workspace_MapTabChanged));
			}
			this.workspace = value;
			if (this.workspace != null)
			{
				this.workspace.AddWorkspaceChanged(new EventHandler<ItemPairEventArgs>(this.workspace_MapTabChanged));
			}
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal int NodesHeight
	{
		get
		{
			if (this.layerCtrl.Nodes.Count > 0)
			{
				// Covers top-level nodes only, from the top of the first to the bottom of the
				// last, so expanded children in between are included. For example, five collapsed
				// nodes at ItemHeight 16 starting at 0 give 80 - 0 = 80.
				return this.layerCtrl.Nodes[this.layerCtrl.Nodes.Count - 1].Bounds.Bottom - this.layerCtrl.Nodes[0].Bounds.Top;
			}
			return 0;
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal SelectionLayerScopeEnum SelectionScope
	{
		get
		{
			return this.selectionScope;
		}
		set
		{
			this.selectionScope = value;
			// Reapplies the selectable flags at once using the cached layer; with no layer
			// selected UpdateMapLayers does nothing.
			this.UpdateMapLayers(this.layer);
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal RenderLayer TopVisibleRenderLayer
	{
		get
		{
			if (this.CurrentMap.RenderLayers.Count > 0)
			{
				// Walks from the last entry down, so the highest-indexed visible layer wins. For
				// example, with entries 0 to 2 where only 0 and 1 are visible, entry 1 is
				// returned; with none visible, null.
				for (int i = this.CurrentMap.RenderLayers.Count - 1; i >= 0; i--)
				{
					if (this.CurrentMap.RenderLayers[i].Visible)
					{
						return this.CurrentMap.RenderLayers[i];
					}
				}
			}
			return null;
		}
	}
	[DesignerSerializationVisibility(DesignerSerializationVisibility.Hidden)]
	internal bool AreFirstAndLastNodesVisible
	{
		get
		{
			// False for an empty tree. Otherwise the first and last top-level nodes must both be
			// visible.
			return this.layerCtrl.Nodes.Count > 0 && this.layerCtrl.Nodes[0].IsVisible && this.layerCtrl.Nodes[this.layerCtrl.Nodes.Count - 1].IsVisible;
		}
	}
	private RenderLayer GetTopRenderLayer()
	{
		if (this.CurrentMap.RenderLayers.Count > 0)
		{
			return this.CurrentMap.RenderLayers[this.CurrentMap.RenderLayers.Count - 1];
		}
		return null;
	}
	public void PreloadInfo()
	{
	}
	public Dictionary<string, PropertyElement> Info
	{
		get
		{
			// Keys are a group name, the delimiter and a property name. A selected layer that is
			// not a feature layer gets an empty dictionary.
			Dictionary<string, PropertyElement> dictionary = new Dictionary<string, PropertyElement>();
			global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer featureLayer = this.SelectedLayer as global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer;
			if (featureLayer == null)
			{
				return dictionary;
			}
			ConnectedLayer connectionLayer = null;
			if (this.currentConnLayer != null)
			{
				// The old subscription is dropped on every read before any new one is made, so
				// repeated reads leave at most one handler attached.
				this.currentConnLayer.RemoveChangedHandler(new EventHandler(this.currentConnLayer_IsDirtyChanged));
			}
			if (this.workspace != null)
			{
				// Without a workspace there is no connected layer, and only the name and
				// feature-table rows are produced.
				connectionLayer = this.workspace.SelectedMapTab.CopySources()[featureLayer.Id];
			}
			// Stays empty, and is shown as such in the SRID name row, unless a connected layer is
			// found.
			string text = string.Empty;
			dictionary.Add(string.Concat(new string[]
			{
				Resources.strGeneral,
				PropertyElement.PropertyDelimiter,
				Resources.strName
			}), new PropertyElement(featureLayer.Name));
			if (connectionLayer != null)
			{
				this.currentConnLayer = connectionLayer;
				// Lets a dirty-state change on the copy raise UpdateMyInfo so the host can read
				// Info again.
				this.currentConnLayer.AddChangedHandler(new EventHandler(this.currentConnLayer_IsDirtyChanged));
				if (connectionLayer.IsModified())
				{
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strGeneral,
						PropertyElement.PropertyDelimiter,
						Resources.strState
					}), new PropertyElement(Resources.strNotSaved));
				}
				else
				{
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strGeneral,
						PropertyElement.PropertyDelimiter,
						Resources.strState
					}), new PropertyElement(Resources.strSaved));
				}
				// A null source counts as embedded, the same rule RefreshFeatureLayerFonts uses
				// for the italic style.
				if (connectionLayer.GetSource() != null && connectionLayer.GetSource().GetReferenceType() != ConnectionReferenceTypes.None)
				{
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strGeneral,
						PropertyElement.PropertyDelimiter,
						Resources.strType
					}), new PropertyElement(Resources.strExternalReference));
				}
				else
				{
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strGeneral,
						PropertyElement.PropertyDelimiter,
						Resources.strType
					}), new PropertyElement(Resources.strEmbedded));
				}
			}
			if (connectionLayer != null)
			{
				global::Zalnonor.DotNetMap.Geometries.SpatialReferenceId srid = featureLayer.FeatureTable.Srid;
				// Only a Defined SRID takes its name from the connected layer; every other type,
				// Various included, uses the table's non-defined name.
				if (srid.SridType == global::Zalnonor.DotNetMap.Geometries.SpatialReferenceIdType.Defined)
				{
					text = connectionLayer.GetCrsName();
				}
				else
				{
					srid = featureLayer.FeatureTable.Srid;
					text = srid.NonDefinedName;
				}
			}
			global::Zalnonor.DotNetMap.Geometries.SpatialReferenceId srid2 = featureLayer.FeatureTable.Srid;
			// Various gives the various text. A non-negative code is printed in the current
			// culture, for example 0 gives "0", and a negative code such as -1 gives the
			// unknown-CRS text.
			if (srid2.SridType == global::Zalnonor.DotNetMap.Geometries.SpatialReferenceIdType.Various)
			{
				dictionary.Add(string.Concat(new string[]
				{
					Resources.strFeatureTable,
					PropertyElement.PropertyDelimiter,
					Resources.strSRIDCode
				}), new PropertyElement(Resources.strVarious));
			}
			else
			{
				srid2 = featureLayer.FeatureTable.Srid;
				if (srid2.Value >= 0)
				{
					srid2 = featureLayer.FeatureTable.Srid;
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strFeatureTable,
						PropertyElement.PropertyDelimiter,
						Resources.strSRIDCode
					}), new PropertyElement(srid2.Value.ToString(global::System.Globalization.CultureInfo.CurrentCulture)));
				}
				else
				{
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strFeatureTable,
						PropertyElement.PropertyDelimiter,
						Resources.strSRIDCode
					}), new PropertyElement(Resources.strCRSUnknown));
				}
			}
			dictionary.Add(string.Concat(new string[]
			{
				Resources.strFeatureTable,
				PropertyElement.PropertyDelimiter,
				Resources.strSRIDName
			}), new PropertyElement(text));
			dictionary.Add(string.Concat(new string[]
			{
				Resources.strFeatureTable,
				PropertyElement.PropertyDelimiter,
				Resources.strFeatures
			}), new PropertyElement(featureLayer.FeatureTable.Count.ToString(global::System.Globalization.CultureInfo.CurrentCulture)));
			dictionary.Add(string.Concat(new string[]
			{
				Resources.strFeatureTable,
				PropertyElement.PropertyDelimiter,
				Resources.strFields
			}), new PropertyElement(featureLayer.FeatureTable.Fields.Count.ToString(global::System.Globalization.CultureInfo.CurrentCulture)));
			// The four extent rows appear only when the table has a bounding box. They are
			// formatted with the current culture, so the decimal separator follows the user's
			// locale.
			if (featureLayer.FeatureTable.BBox != null)
			{
				dictionary.Add(string.Concat(new string[]
				{
					Resources.strFeatureTable,
					PropertyElement.PropertyDelimiter,
					Resources.strBoundingBoxXMin
				}), new PropertyElement(featureLayer.FeatureTable.BBox.XMin.ToString(global::System.Globalization.CultureInfo.CurrentCulture)));
				dictionary.Add(string.Concat(new string[]
				{
					Resources.strFeatureTable,
					PropertyElement.PropertyDelimiter,
					Resources.strBoundingBoxYMin
				}), new PropertyElement(featureLayer.FeatureTable.BBox.YMin.ToString(global::System.Globalization.CultureInfo.CurrentCulture)));
				dictionary.Add(string.Concat(new string[]
				{
					Resources.strFeatureTable,
					PropertyElement.PropertyDelimiter,
					Resources.strBoundingBoxXMax
				}), new PropertyElement(featureLayer.FeatureTable.BBox.XMax.ToString(global::System.Globalization.CultureInfo.CurrentCulture)));
				dictionary.Add(string.Concat(new string[]
				{
					Resources.strFeatureTable,
					PropertyElement.PropertyDelimiter,
					Resources.strBoundingBoxYMax
				}), new PropertyElement(featureLayer.FeatureTable.BBox.YMax.ToString(global::System.Globalization.CultureInfo.CurrentCulture)));
			}
			if (connectionLayer != null && connectionLayer.GetSource() != null)
			{
				// Shortcut and user data source rows are added only when the lookup finds the
				// item; FilePath adds just the type row; any other reference type adds nothing.
				switch (connectionLayer.GetSource().GetReferenceType())
				{
				case ConnectionReferenceTypes.Shortcut:
				{
					var shortcut = connectionLayer.GetSource().FindShortcut();
					if (shortcut != null)
					{
						dictionary.Add(string.Concat(new string[]
						{
							Resources.strDataSource,
							PropertyElement.PropertyDelimiter,
							Resources.strType
						}), new PropertyElement(Resources.strShorcut));
						dictionary.Add(string.Concat(new string[]
						{
							Resources.strDataSource,
							PropertyElement.PropertyDelimiter,
							Resources.strName
						}), new PropertyElement(shortcut.Name));
					}
					break;
				}
				case ConnectionReferenceTypes.UserDataSource:
				{
					UserDataSource userDataSource = connectionLayer.GetSource().FindDataSource();
					if (userDataSource != null)
					{
						dictionary.Add(string.Concat(new string[]
						{
							Resources.strDataSource,
							PropertyElement.PropertyDelimiter,
							Resources.strType
						}), new PropertyElement(Resources.strUserDataSource));
						dictionary.Add(string.Concat(new string[]
						{
							Resources.strDataSource,
							PropertyElement.PropertyDelimiter,
							Resources.strName
						}), new PropertyElement(userDataSource.Name));
					}
					break;
				}
				case ConnectionReferenceTypes.FilePath:
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strDataSource,
						PropertyElement.PropertyDelimiter,
						Resources.strType
					}), new PropertyElement(Resources.strFile));
					break;
				}
			}
			if (connectionLayer != null && connectionLayer.GetSource() != null && connectionLayer.GetSource().GetConnection() != null)
			{
				// Only entries whose key falls in the General or ConnectionProperties group are
				// copied. Each is re-keyed under the connection group with the property-name part
				// of its key.
				foreach (KeyValuePair<string, string> current in connectionLayer.GetSource().GetConnection().Info())
				{
					if (Utils.GetPropertyGroup(current.Key) == PublicResources.General || Utils.GetPropertyGroup(current.Key) == PublicResources.ConnectionProperties)
					{
						dictionary.Add(string.Concat(new string[]
						{
							Resources.strConnection,
							PropertyElement.PropertyDelimiter,
							Utils.GetPropertyName(current.Key)
						}), new PropertyElement(current.Value));
					}
				}
				// Schema and feature-class rows depend on what the connection's provider reports
				// it supports.
				if (connectionLayer.GetSource().GetConnection().Provider.Capabilites.SupportsSchemas)
				{
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strConnection,
						PropertyElement.PropertyDelimiter,
						Resources.strSchemaName
					}), new PropertyElement(connectionLayer.GetSource().GetSchemaName()));
				}
				if (connectionLayer.GetSource().GetConnection().Provider.Capabilites.SupportsFeatureClasses)
				{
					dictionary.Add(string.Concat(new string[]
					{
						Resources.strConnection,
						PropertyElement.PropertyDelimiter,
						Resources.strFeatureClassName
					}), new PropertyElement(connectionLayer.GetSource().GetFeatureClassName()));
				}
			}
			return dictionary;
		}
	}
	public string Title
	{
		get
		{
			return Resources.strLayer;
		}
	}
	public event EventHandler ShowMyInfo;
	private void OnShowMyInfo()
	{
		// Raised with this panel as sender and empty arguments; nothing happens when no handler is
		// attached.
		if (this.ShowMyInfo != null)
		{
			this.ShowMyInfo(this, System.EventArgs.Empty);
		}
	}
	public event EventHandler UpdateMyInfo;
	private void OnUpdateMyInfo()
	{
		// Raised by layer property changes and connected-layer dirty changes, telling listeners to
		// read Info again.
		if (this.UpdateMyInfo != null)
		{
			this.UpdateMyInfo(this, System.EventArgs.Empty);
		}
	}
	internal void EnsureSelectedNodeVisible()
	{
		if (this.layerCtrl.SelectedNode != null)
		{
			this.layerCtrl.SelectedNode.EnsureVisible();
		}
	}
	internal void RefreshFeatureLayerFonts()
	{
		// Walks top-level nodes only, and for each feature layer looks up its connected copy by
		// id, so Workspace must be set before nodes are added. Nodes with a referenced source are
		// left with whatever style they already have.
		foreach (global::Zalnonor.DotNetMap.UI.Forms.LayerNode layerNode in this.layerCtrl.Nodes)
		{
			global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer featureLayer = layerNode.Layer as global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer;
			if (featureLayer == null)
			{
				continue;
			}
			ConnectedLayer connectionLayer = this.workspace.SelectedMapTab.CopySources()[featureLayer.Id];
			if (connectionLayer.GetSource() == null || connectionLayer.GetSource().GetReferenceType() == ConnectionReferenceTypes.None)
			{
				layerNode.FontStyle = 1;
			}
		}
	}
	internal void SetLayerDirty(Guid guid, bool isDirty)
	{
		this.layerCtrl.SetLayerIsDirty(guid, isDirty);
	}
	private void UpdateMapLayers(global::Zalnonor.DotNetMap.Map.Layers.Layer selectedLayer)
	{
		if (this.CurrentMap != null && selectedLayer != null)
		{
			foreach (global::Zalnonor.DotNetMap.Map.Layers.Layer layer in this.CurrentMap.Layers)
			{
				global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer featureLayer = layer as global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer;
				if (featureLayer != null)
				{
					// For example, with feature layers A, B and C, scope CurrentLayer and B
					// selected, only B becomes selectable; with scope All, all three do. Layers
					// that are not feature layers are not touched.
					featureLayer.Selectable = (this.selectionScope == SelectionLayerScopeEnum.All) || (featureLayer.Id == selectedLayer.Id);
				}
			}
		}
	}
	private void AttachLayerEvents()
	{
		if (this.layer != null)
		{
			// Must stay in step with DetachLayerEvents; otherwise a previously selected layer
			// would keep raising UpdateMyInfo.
			this.layer.NameChanged += new EventHandler(this.Layer_ChangedAffectsParent);
			this.layer.DescriptionChanged += new EventHandler(this.Layer_ChangedAffectsParent);
			this.layer.VisibilityChanging += new EventHandler(this.layer_VisibilityChanging);
			this.layer.VisibilityChanged += new EventHandler(this.Layer_ChangedAffectsParent);
			global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer featureLayer = this.layer as global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer;
			if (featureLayer != null)
			{
				featureLayer.SelectableChanged += new EventHandler(this.Layer_ChangedAffectsParent);
				featureLayer.SridChanged += new EventHandler(this.Layer_ChangedAffectsParent);
			}
		}
	}
	private void DetachLayerEvents()
	{
		if (this.layer != null)
		{
			this.layer.NameChanged -= new EventHandler(this.Layer_ChangedAffectsParent);
			this.layer.DescriptionChanged -= new EventHandler(this.Layer_ChangedAffectsParent);
			this.layer.VisibilityChanging -= new EventHandler(this.layer_VisibilityChanging);
			this.layer.VisibilityChanged -= new EventHandler(this.Layer_ChangedAffectsParent);
			global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer featureLayer = this.layer as global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer;
			if (featureLayer != null)
			{
				featureLayer.SridChanged -= new EventHandler(this.Layer_ChangedAffectsParent);
				featureLayer.SelectableChanged -= new EventHandler(this.Layer_ChangedAffectsParent);
			}
		}
	}
	public void AddSelectedLayerChangedHandler(EventHandler handler)
	{
		// Combining with a null handler leaves the delegate unchanged, and removing one not
		// present does the same.
		this.selectedLayerChanged = (EventHandler)Delegate.Combine(this.selectedLayerChanged, handler);
	}
	public void RemoveSelectedLayerChangedHandler(EventHandler handler)
	{
		this.selectedLayerChanged = (EventHandler)Delegate.Remove(this.selectedLayerChanged, handler);
	}
	private void OnCurrentLayerChanged()
	{
		// Detaching before the field is replaced matters: detaching afterwards would unhook the
		// new layer instead of the old one.
		this.DetachLayerEvents();
		this.layer = this.layerCtrl.SelectedLayer;
		this.AttachLayerEvents();
		if (this.selectedLayerChanged != null)
		{
			this.selectedLayerChanged(this, System.EventArgs.Empty);
		}
	}
	public void AddTreeStructureChangedHandler(EventHandler handler)
	{
		this.treeStructureChanged = (EventHandler)Delegate.Combine(this.treeStructureChanged, handler);
	}
	public void RemoveTreeStructureChangedHandler(EventHandler handler)
	{
		this.treeStructureChanged = (EventHandler)Delegate.Remove(this.treeStructureChanged, handler);
	}
	private void layerCtrl_TreeStructureChanged(object sender, EventArgs e)
	{
		if (this.treeStructureChanged != null)
		{
			this.treeStructureChanged(sender, e);
		}
	}
	private void mapTab_SelectionChanged(object sender, SelectionChangedEventArgs e)
	{
		// One feature selects its layer. Several features all from one layer select that layer.
		// Features from several layers leave the tree alone: for example, features from layers X,
		// X and Y count 2 layers and change nothing.
		if (e.ExplicitlySelectedFeatures != null)
		{
			if (e.ExplicitlySelectedFeatures.Count == 1)
			{
				this.layerCtrl.SelectedLayer = this.layerCtrl.CurrentMapControl.Layers[UIEngine.GetFeatureLayerId(e.ExplicitlySelectedFeatures[0])];
			}
			else
			{
				if (LayerInfoPanel.HowManyLayers(e.ExplicitlySelectedFeatures) == 1)
				{
					this.layerCtrl.SelectedLayer = this.layerCtrl.CurrentMapControl.Layers[UIEngine.GetFeatureLayerId(e.ExplicitlySelectedFeatures[0])];
				}
			}
		}
	}
	private static int HowManyLayers(global::System.Collections.ObjectModel.ReadOnlyCollection<Zalnonor.DotNetMap.Data.Features.Feature> features)
	{
		// Counts distinct layer ids with a linear Contains per feature; an empty collection gives
		// 0.
		List<Guid> list = new List<Guid>();
		foreach (global::Zalnonor.DotNetMap.Data.Features.Feature feature in features)
		{
			Guid featureLayerId = UIEngine.GetFeatureLayerId(feature);
			if (list.Contains(featureLayerId))
			{
				continue;
			}
			list.Add(featureLayerId);
		}
		return list.Count;
	}
	private void Layer_ChangedAffectsParent(object sender, EventArgs e)
	{
		this.OnUpdateMyInfo();
	}
	private void layer_VisibilityChanging(object sender, EventArgs e)
	{
		// Acts only on cancellable arguments, and only when the layer being hidden is the active,
		// selected feature layer.
		CancelEventArgs cancelEventArgs = e as CancelEventArgs;
		if (cancelEventArgs != null)
		{
			global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer featureLayer = sender as global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer;
			if (featureLayer != null && featureLayer.Active && featureLayer.Id == this.SelectedLayer.Id)
			{
				global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer replacement = null;
				// No break: the last match in render order wins. Only the feature layers among the
				// render layers are looked at.
				foreach (global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer candidate in this.CurrentMap.RenderLayers.OfType<global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer>())
				{
					if (candidate.ShowInLegendLabel && candidate.Id != featureLayer.Id && candidate.Active)
					{
						replacement = candidate;
					}
				}
				// With no other active legend-labelled feature layer to move to, the visibility
				// change is cancelled so the selected layer stays shown. Otherwise the tree
				// selection moves to the replacement first.
				if (replacement == null)
				{
					cancelEventArgs.Cancel = true;
				}
				else
				{
					this.SelectedLayer = replacement;
				}
			}
		}
	}
	private void workspace_MapTabChanged(object sender, ItemPairEventArgs e)
	{
		// Source is the tab being left and Target the tab being entered, so the selection handler
		// follows the visible tab.
		if (e.Source() != null)
		{
			e.Source().RemoveSelectionChangedHandler(new EventHandler<SelectionChangedEventArgs>(this.mapTab_SelectionChanged));
		}
		if (e.Target() != null)
		{
			e.Target().AddSelectionChangedHandler(new EventHandler<SelectionChangedEventArgs>(this.mapTab_SelectionChanged));
			// The panel is registered as the active-layer holder only for a tab that is already
			// loaded.
			if (e.Target().IsLoaded())
			{
				e.Target().SetActiveLayerHolder(this);
			}
		}
	}
	private void currentConnLayer_IsDirtyChanged(object sender, EventArgs e)
	{
		this.OnUpdateMyInfo();
	}
	/// <summary>
	/// The cached connection layer is dropped, and no longer listened to, because it belonged to
	/// the previous map. The next Info read resolves it again.
	/// </summary>
	private void layerCtrl_MapControlChanged(object sender, EventArgs e)
	{
		if (this.currentConnLayer != null)
		{
			this.currentConnLayer.RemoveChangedHandler(new EventHandler(this.currentConnLayer_IsDirtyChanged));
		}
		this.currentConnLayer = null;
		// Workspace must be set here, since it is used without a null check. Selectable flags are
		// reset for the new map, the layer is loaded into the grid, and then events are moved to
		// the tree's current layer.
		this.UpdateMapLayers(this.layerCtrl.SelectedLayer);
		this.workspace.LoadFeatureLayer(this.layerCtrl.SelectedLayer as global::Zalnonor.DotNetMap.Map.Layers.FeatureLayer);
		this.OnCurrentLayerChanged();
	}
	private void layerCtrl_SelectionChanged(object sender, TreeViewEventArgs e)
	{
		FeatureLayer featureLayer = this.layerCtrl.SelectedLayer as FeatureLayer;
		if (featureLayer != null)
		{
			// Selections of non-feature nodes, and reselection of the cached layer, are ignored.
			if (featureLayer != this.layer)
			{
				if (!featureLayer.Active)
				{
					// The layer is activated before it is loaded, so the grid and map both work
					// with an active layer.
					featureLayer.Active = true;
				}
				if (this.workspace != null)
				{
					// The grid is reloaded only when the selected map tab is embedded in the
					// project.
					if (this.workspace.SelectedMapTab.IsEmbeddedInProject())
					{
						this.workspace.LoadFeatureLayer(featureLayer);
					}
					// Under All every layer is already selectable, so only CurrentLayer needs the
					// flags redone.
					if (this.selectionScope == SelectionLayerScopeEnum.CurrentLayer)
					{
						this.UpdateMapLayers(featureLayer);
					}
				}
				// The cached layer is switched before ShowMyInfo is raised, so listeners reading
				// SelectedLayer or Info see the new layer.
				this.OnCurrentLayerChanged();
				this.OnShowMyInfo();
			}
		}
	}
	private void layerCtrl_Click(object sender, EventArgs e)
	{
		// Re-raises the tree's click as the panel's own Click, so code subscribed to the panel
		// receives it.
		this.OnClick(e);
	}
	private void layerCtrl_Enter(object sender, EventArgs e)
	{
		// Entering the tree asks the host to show this panel's information.
		this.OnShowMyInfo();
	}
	private void layerCtrl_LayerNodeAdded(object sender, TreeViewEventArgs e)
	{
		this.RefreshFeatureLayerFonts();
	}
	/// <summary>
	/// Focus on the panel is passed straight to the tree, once: Mono raises Enter again while the
	/// tree is being made the active control.
	/// </summary>
	private void LayerInfoPanel_Enter(object sender, EventArgs e)
	{
		if (this.ActiveControl != this.layerCtrl)
		{
			this.ActiveControl = this.layerCtrl;
		}
	}
	protected override void Dispose(bool disposing)
	{
		// Only the designer container is disposed here. Subscriptions made to layers, the
		// workspace and connected layers are not released by this method.
		if (disposing && this.components != null)
		{
			this.components.Dispose();
		}
		base.Dispose(disposing);
	}
	/// <summary>
	/// The tree fills the panel through resources. Five tree events and the panel's Enter are
	/// hooked here, while LayerNodeAdded is hooked in the constructor after the license check.
	/// </summary>
	private void InitializeComponent()
	{
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(LayerInfoPanel));
		this.layerCtrl = new LayerControl();
		this.SuspendLayout();
		this.layerCtrl.AllowDrop = true;
		this.layerCtrl.BorderStyle = System.Windows.Forms.BorderStyle.None;
		this.layerCtrl.CheckBoxesOnPriorityMode = true;
		this.layerCtrl.CurrentTreeType = default(LayerTreeType);
		resources.ApplyResources(this.layerCtrl, "layerCtrl");
		this.layerCtrl.DrawMode = TreeViewDrawMode.OwnerDrawText;
		this.layerCtrl.HideSelection = false;
		this.layerCtrl.ItemHeight = 16;
		this.layerCtrl.Name = "layerCtrl";
		this.layerCtrl.ShowLines = false;
		this.layerCtrl.ShowMapNode = false;
		this.layerCtrl.ShowPlusMinus = false;
		this.layerCtrl.ShowRootLines = false;
		this.layerCtrl.MapControlChanged += new EventHandler(this.layerCtrl_MapControlChanged);
		this.layerCtrl.TreeStructureChanged += new EventHandler(this.layerCtrl_TreeStructureChanged);
		this.layerCtrl.AfterSelect += new TreeViewEventHandler(this.layerCtrl_SelectionChanged);
		this.layerCtrl.Click += new EventHandler(this.layerCtrl_Click);
		this.layerCtrl.Enter += new EventHandler(this.layerCtrl_Enter);
		resources.ApplyResources(this, "$this");
		this.AutoScaleMode = AutoScaleMode.Font;
		this.BorderStyle = System.Windows.Forms.BorderStyle.FixedSingle;
		this.Controls.Add(this.layerCtrl);
		this.Name = "LayerInfoPanel";
		this.Enter += new EventHandler(this.LayerInfoPanel_Enter);
		this.ResumeLayout(false);
	}
}
