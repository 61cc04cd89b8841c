using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Windows.Forms;
using DevComponents.DotNetBar;
using Zalnonor.Common;
using Zalnonor.Common.Procedures;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.DotNetMap.UI.Forms;
using Zalnonor.SpatialManager.Common.Information;
using Zalnonor.SpatialManager.WinApp.Base;
using Zalnonor.SpatialManager.WinApp.Properties;
using Zalnonor.SpatialManager.WinApp.Workspaces;
using FileAdapter = Zalnonor.Common.FileAdapter;

/// <summary>
/// Control que gestiona espacios de trabajo
/// </summary>
public sealed partial class FeatureGridPanel : UserControl, IObjectInformation
{
    #region Creación de capas

    /// <summary>
    /// Crea una capa de áreas de influencia (Voronoi) a partir de las geometrías indicadas.
    /// </summary>
    internal void CreateVoronoiLayer()
    {
        InfluenceAreasForm influenceAreasDialog = null;
        SetString setName = null;
        ReadOnlyCollection<Feature> selected = SelectedMapTab.GetSelectedFeatures();

        try
        {
            // Show new table dialog.
            influenceAreasDialog = new InfluenceAreasForm();
            influenceAreasDialog.SetLayers(SelectedMapTab.GetFeatureLayersByName());
            // The dialog offers the option to work on the selection only when at least one feature
            // is selected.
            influenceAreasDialog.SetSelectionAvailable(selected.Count > 0);

            if (influenceAreasDialog.ShowDialog(this) == DialogResult.OK)
            {
                // Try to get new name.
                setName = new SetString(
                    Resources.strLayerName,
                    SelectedMapTab.MakeUniqueName(Resources.strNewLayer),
                    SelectedMapTab.GetLayerNames(),
                    Resources.strLayerNameAlreadyExists,
                    false);
                setName.OkButtonText = Resources.strMake;

                setName.ShowDialog(this);

                if (setName.DialogResult == DialogResult.OK)
                {
                    // The input table is resolved only after both dialogs return OK. Cancelling
                    // either one builds nothing.
                    FeatureTable features = ResolveInputTable(influenceAreasDialog.GetLayerKind(), influenceAreasDialog.GetLayerName());

                    if (ValidateSelection(features))
                    {
                        // Notify creating.
                        OnProcedureStarted(this,
                            new ProgressiveProcedureEventArgs(new ProgressiveProcedureInfo(string.Empty, string.Empty, false, 0, 0,
                                0)));

                        // The progress handler is attached only for the length of the analysis, so
                        // this panel reports progress only for this run.
                        features.AnalysisFeatureProcessed += OnFeatureProcessed;
                        FeatureTable voronoiTable;
                        try
                        {
                            voronoiTable = features.VoronoiDiagram();
                        }
                        finally
                        {
                            // Detaching here, even when the analysis fails, keeps later analyses on
                            // the same table from raising this panel's progress.
                            features.AnalysisFeatureProcessed -= OnFeatureProcessed;

                            // Called once the analysis returns or fails, so the progress display
                            // is closed.
                            OnProcedureFinished(this, null);
                        }

                        // Create a selectable table.
                        var selectTable = SelectableFeatureTable.GetAsSelectableFeatureTable(voronoiTable);

                        // Show all features in one layer.
                        if (selectTable != null)
                        {
                            // An empty result adds no layer. The user gets a warning instead.
                            if (selectTable.Count > 0)
                            {
                                SelectedMapTab.AddFeatureTableSource(appControl, selectTable, setName.Value);
                                // The selection is cleared once the new layer has been added.
                                SelectedMapTab.ClearSelection();
                            }
                            else
                            {
                                OcMessageBox.Show(this, Resources.strNoGeometries, OcMessageBoxType.Warning, OcMessageBoxButtons.OK);
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            // Both dialogs are disposed even when the analysis throws. The null checks cover
            // dialogs that were never created.
            if (setName != null) { setName.Dispose(); }
            if (influenceAreasDialog != null)
                influenceAreasDialog.Dispose();
        }
    }

    /// <summary>
    /// Crea una capa con los centroides de las geometrías indicadas.
    /// </summary>
    internal void CreateCentroidLayer()
    {
        CentroidOptionsDialog centroidDialog = null;
        SetString setName = null;
        ReadOnlyCollection<Feature> selected = SelectedMapTab.GetSelectedFeatures();

        try
        {
            centroidDialog = new CentroidOptionsDialog();
            centroidDialog.SetLayers(SelectedMapTab.GetFeatureLayersByName());
            // The selection option is enabled only when at least one feature is selected.
            centroidDialog.SetSelectionAvailable(selected.Count > 0);

            if (centroidDialog.ShowDialog(this) == DialogResult.OK)
            {
                setName = new SetString(
                    Resources.strLayerName,
                    SelectedMapTab.MakeUniqueName(Resources.strNewLayer),
                    SelectedMapTab.GetLayerNames(),
                    Resources.strLayerNameAlreadyExists,
                    false);
                setName.OkButtonText = Resources.strMake;

                setName.ShowDialog(this);

                if (setName.DialogResult == DialogResult.OK)
                {
                    FeatureTable features = ResolveInputTable(centroidDialog.GetLayerKind(), centroidDialog.GetLayerName());

                    if (ValidateSelection(features))
                    {
                        // Notificar que se inicia la creación.
                        OnProcedureStarted(this,
                            new ProgressiveProcedureEventArgs(new ProgressiveProcedureInfo(string.Empty, string.Empty, false, 0, 0,
                                0)));

                        // The handler is attached only around Centroids, the same as in the
                        // Voronoi path.
                        features.AnalysisFeatureProcessed += OnFeatureProcessed;
                        FeatureTable centroids;
                        try
                        {
                            centroids = features.Centroids();
                        }
                        finally
                        {
                            features.AnalysisFeatureProcessed -= OnFeatureProcessed;

                            // Establecer la visibilidad de la barra de proceso.
                            OnProcedureFinished(this, null);
                        }

                        SelectableFeatureTable selectTable = SelectableFeatureTable.GetAsSelectableFeatureTable(centroids);

                        if (selectTable != null)
                        {
                            // An empty result adds no layer. The user gets a warning instead.
                            if (selectTable.Count > 0)
                            {
                                SelectedMapTab.AddFeatureTableSource(appControl, selectTable, setName.Value);
                                SelectedMapTab.ClearSelection();
                            }
                            else
                            {
                                // Notificar que la estructura no contiene geometrias.
                                OcMessageBox.Show(this, Resources.strNoGeometries, OcMessageBoxType.Warning, OcMessageBoxButtons.OK);
                            }
                        }
                    }
                }
            }
        }
        finally
        {
            // The null checks cover a cancel or exception that happens before this dialog is
            // created.
            if (setName != null)
                setName.Dispose();

            if (centroidDialog != null)
                centroidDialog.Dispose();
        }
    }

    #endregion

    #region Reordenar capas

    /// <summary>
    /// Esta operación mueve la capa indicada hacia delante.
    /// </summary>
    /// <param name="layer">Capa a mover.</param>
    internal void MoveLayerUp(RenderLayer layer)
    {
        if (layer != null)
        {
            int layerIndex = SelectedMapTab.IndexOfRenderLayer(layer);
            if (SelectedMapTab.GetRenderLayer(layerIndex - 1) != null)
            {
                // The layer takes the priority of the layer one index before it. For example, a
                // layer at index 3 takes the priority of index 2. At index 0, GetRenderLayer(-1)
                // must return null, and then nothing changes.
                layer.Priority = SelectedMapTab.GetRenderLayer(layerIndex - 1).Priority;
            }
        }
    }

    /// <summary>
    /// Esta operación mueve la capa indicada hacia atrás.
    /// </summary>
    /// <param name="layer">Capa a mover.</param>
    internal void MoveLayerDown(RenderLayer layer)
    {
        if (layer != null)
        {
            int layerIndex = SelectedMapTab.IndexOfRenderLayer(layer);
            if (SelectedMapTab.GetRenderLayer(layerIndex + 1) != null)
            {
                // The layer takes the priority of the layer one index after it. For the last layer
                // the lookup returns null and the priority stays as it is.
                layer.Priority = SelectedMapTab.GetRenderLayer(layerIndex + 1).Priority;
            }
        }
    }

    #endregion

    #region Internal members

    /// <summary>
    /// Publica el contenido del fichero indicado.
    /// </summary>
    /// <param name="appControl">Control de aplicación</param>
    /// <param name="sourceFile">Fichero fuente</param>
    internal bool OpenMapFile(AppControl appControl, FileAdapter sourceFile)
    {
        // Null arguments are reported as an AppException that carries the ArgumentNullException
        // message.
        if (appControl == null)
            throw new AppException(Resources.strSomethingWrong,
                new ArgumentNullException(@"appControl").Message);
        if (sourceFile == null)
            throw new AppException(Resources.strSomethingWrong,
                new ArgumentNullException(@"sourceFile").Message);

        // The view and its dock item are created before the file is opened, so a failed open still
        // leaves a tab whose caption is then updated.
        MapWorkspaceControl view = CreateMapView(Path.GetFileNameWithoutExtension(sourceFile.Name));
        DockContainerItem item = AddDockTab(view);
        dockBar.SelectedDockContainerItem = item; //Obligatory set at this point.
        dockBar.SelectedDockContainerItem.Focus();

        //Try to open file
        var isOpened = false;
        try
        {
            isOpened = view.OpenProjectFile(appControl, sourceFile);
        }
        catch
        {
            throw;
        }
        finally
        {
            // The finally block runs whether the open succeeded, failed or threw. Only a
            // successful open sets the dock title and raises the info event.
            if (isOpened)
            {
                UpdateDockTitle(view);
                RaiseShowMyInfo();
            }
            else
                UpdateActiveItemCaption();
        }

        return isOpened;
    }

    #endregion

    #region Implementación de las operaciones de edición

    /// <summary>
    /// Esta operación guarda los cambios realizados en la capa activa.
    /// </summary>
    internal void SaveActiveLayer()
    {
        if (SelectedMapTab != null)
            Workspace.DoSaveActiveObject();
    }

    /// <summary>
    /// Esta operación guarda en un archivo externo el contenido de la capa activa.
    /// </summary>
    internal void SaveActiveLayerAs()
    {
        if (SelectedMapTab != null)
            Workspace.DoSaveActiveObjectAs();
    }

    /// <summary>
    /// Esta operación elimina las geometrias de la capa seleccionada.
    /// </summary>
    internal void RemoveNextSelectedFeature()
    {
        if (SelectedMapTab != null)
            Workspace.DoRemoveNextSelectedFeature();
    }

    /// <summary>
    /// Esta operación rota las geometrias de la capa activa.
    /// </summary>
    internal void RotateNextSelectedFeature()
    {
        if (SelectedMapTab != null)
            Workspace.DoRotateNextSelectedFeature();
    }

    /// <summary>
    /// Recarga el diseño de la tabla y muestra la capa activa.
    /// </summary>
    internal void RefreshActiveFeatureLayer()
    {
        FeatureLayer activeLayer = SelectedMapTab.GetActiveLayer() as FeatureLayer;
        // The table design is refreshed even when the active layer is not a feature layer.
        LayerGrid.RefreshTableDesign();
        if (activeLayer != null)
            LoadFeatureLayer(activeLayer);
    }

    /// <summary>
    /// Quita la tabla indicada del mapa y de la rejilla.
    /// </summary>
    /// <param name="tableId">Identificador de la tabla.</param>
    internal void RemoveTableById(Guid tableId)
    {
        // The table is removed from the map first and then from the grid.
        SelectedMapTab.RemoveTable(tableId);
        LayerGrid.RemoveTable(tableId);
    }

    /// <summary>
    /// Save the layout of the docks.
    /// </summary>
    internal void SaveDockLayout()
    {
        // The layout is saved only when an export file is set. Otherwise nothing is written.
        if (LayoutFile != null)
            barManager.SaveLayout(LayoutFile.FullName);
    }

    #endregion

    #region Implementation of layers

    /// <summary>
    /// Manages the features to be shown.
    /// </summary>
    /// <param name="selectableFeatures">Features to show.</param>
    /// <param name="selectMode">Method of selection.</param>
    internal void SelectFeatures(ReadOnlyCollection<Feature> selectableFeatures, SelectModes selectMode)
    {
        if (Workspace != null)
        {
            Workspace.SelectFeaturesMode(selectableFeatures, selectMode);
            // The map reacts to the grid selection only after the workspace has applied it.
            ApplySelectionBehaviour();
        }
    }

    /// <summary>
    /// Shows the dock containing the data grid.
    /// </summary>
    internal void ShowDataGridDock()
    {
        // The dock item must sit inside a Bar. If it does not, the dock is not shown and no layer
        // is loaded.
        Bar bar = dataGridDock.ContainerControl as Bar;

        if (bar == null)
            return;

        bar.Visible = true;
        dataGridDock.Visible = true;
        bar.RecalcLayout();
        bar.SelectedDockContainerItem = dataGridDock;

        UpdateCaption();
        // The flag is set before the active layer is loaded, because LoadFeatureLayer returns at
        // once while it is false.
        isDataGridShown = true;

        if (Workspace.GetActiveLayer() != null)
        {
            FeatureLayer activeLayer = Workspace.GetActiveLayer() as FeatureLayer;
            if (activeLayer != null)
                LoadFeatureLayer(activeLayer);
        }
    }

    /// <summary>
    /// Prepares the layer data view.
    /// </summary>
    /// <param name="activeLayer">The active layer.</param>
    internal void LoadFeatureLayer(FeatureLayer activeLayer)
    {
        // The grid is only filled while isDataGridShown is true. ShowDataGridDock and RestoreLayout set
        // that flag, so calls made while the grid is hidden do nothing.
        if (!isDataGridShown)
            return;

        // When the workspace reports no grid table, the active layer's table is loaded into the
        // grid and the method stops there. Otherwise the grid is reset to an empty table.
        if (activeLayer != null && !Workspace.CheckDataGridTable())
        {
            dataGridBar.Text = Resources.strLoadingData;
            Workspace.ShowLayerTable(LayerGrid, activeLayer);
            UpdateCaption();
            return;
        }

        // A layer with a null or empty connection string counts as local. Only local layers get an
        // editable empty table; connected layers get a read-only one.
        var isLocal = activeLayer != null && string.IsNullOrEmpty(activeLayer.ConnectionString);

        LayerGrid.SetActiveTable(Guid.Empty, string.Empty, null, null,
            isLocal ? TableDesignMode.Edit : TableDesignMode.ReadOnly);
        UpdateCaption();
    }

    /// <summary>
    /// Abre la fuente asociada al espacio de trabajo indicado.
    /// </summary>
    /// <param name="workspace">Espacio de trabajo.</param>
    /// <returns>Indica si se ha realizado con éxito la operación.</returns>
    internal bool OpenWorkspaceSource(MapWorkspaceControl workspace)
    {
        // A workspace with a connection string opens its layers from that connection. Any other
        // workspace falls back to asking for a map file.
        if (!string.IsNullOrEmpty(workspace.GetDefinition().GetConnectionString()))
        {
            ConnectionDefinition definition = workspace.GetDefinition();
            Connection connection = appControl.CnnManager.CreateConnection(definition.GetConnectionString(),
                ConnectionMode.ReadWrite);
            return workspace.AddConnectionLayers(connection, definition.GetLabel(), definition.Name);
        }

        return ChooseWorkspaceFile(workspace, workspace.GetDefaultFileName());
    }

    /// <summary>
    /// Pide un fichero de mapa y carga su contenido en el espacio de trabajo.
    /// </summary>
    /// <param name="workspace">Espacio de trabajo.</param>
    /// <param name="fileName">Nombre propuesto del fichero.</param>
    /// <returns>Indica si se ha realizado con éxito la operación.</returns>
    internal bool ChooseWorkspaceFile(MapWorkspaceControl workspace, string fileName)
    {
        if (workspace != null)
        {
            string directory;
            // The dialog starts in the current file's folder. When there is no current file it
            // starts in the folder kept in LastMapFolder.
            if (workspace.GetCurrentFile() != null)
                directory = workspace.GetCurrentFile().Directory;
            else
                directory = LastMapFolder;

            FileExportDialog fileDialog = FileExportDialog.Create(ParentForm, true, true, Resources.strMapFilesFilter,
                directory, fileName, null);
            fileDialog.Tag = workspace;
            fileDialog.Initialize();

            if (fileDialog.ShowDialog() == DialogResult.OK)
            {
                // LastMapFolder is updated only for workspaces with no file yet, so it keeps the folder
                // of the last new map opened.
                if (workspace.GetCurrentFile() == null)
                    LastMapFolder = Path.GetDirectoryName(fileDialog.GetFileName());

                FileAdapter dataSource = new FileAdapter(fileDialog.GetFileName());
                // The connection is disposed as soon as the layers have been added.
                using (Connection connection = appControl.CnnManager.CreateConnection(dataSource, ConnectionMode.ReadWrite))
                    return workspace.AddConnectionLayers(connection,
                        string.Empty, Path.GetFileNameWithoutExtension(dataSource.Name));
            }
        }

        return false;
    }

    #endregion

    #region Helpers

    /// <summary>
    /// Aplica en el mapa el comportamiento configurado para la selección de la rejilla.
    /// </summary>
    private void ApplySelectionBehaviour()
    {
        // Center takes precedence and returns early. Values other than Center and Zoom leave the
        // map view unchanged.
        if (GridToMapBehaviour == GridToMapSelectionBehaviourEnum.Center)
        {
            SelectedMapTab.CenterOnSelection(true);
            return;
        }

        if (GridToMapBehaviour == GridToMapSelectionBehaviourEnum.Zoom)
            SelectedMapTab.ZoomToSelection();
    }

    /// <summary>
    /// Convierte las capas conectadas en pares de identificador y nombre.
    /// </summary>
    /// <param name="layers">Capas conectadas.</param>
    /// <returns>Identificadores y nombres de las capas.</returns>
    private Dictionary<string, string> ConvertToStringMap(Dictionary<Guid, ConnectedLayer> layers)
    {
        Dictionary<string, string> result = new Dictionary<string, string>();
        foreach (KeyValuePair<Guid, ConnectedLayer> pair in layers)
            result.Add(pair.Key.ToString(), pair.Value.GetLayerName());
        return result;
    }

    /// <summary>
    /// Obtains the workspace view.
    /// </summary>
    /// <param name="dockContainerItem">Dock contenedor activo.</param>
    /// <returns>Vista de trabajo activa.</returns>
    private static MapWorkspaceControl GetWorkspaceFromDock(DockContainerItem dockContainerItem)
    {
        if (dockContainerItem == null)
            return null;

        PanelDockContainer dockContainer = dockContainerItem.Control as PanelDockContainer;
        // The workspace view is expected as the first child of the panel container. An empty or
        // different container yields null.
        if (dockContainer == null || dockContainer.Controls.Count == 0)
            return null;

        return dockContainer.Controls[0] as MapWorkspaceControl;
    }

    /// <summary>
    /// Prepara los símbolos del marcador.
    /// </summary>
    private void InitializeSymbols()
    {
        // Each symbol Guid is added both to the id list and to the dictionary. Repeating an id
        // would make Dictionary.Add throw an ArgumentException.
        symbolsById = new Dictionary<Guid, SymbolData>();

        var id = new Guid(@"1E4D436F-91B4-475E-8334-7161CDE2DF47");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.Point));
        id = new Guid(@"9AC103F3-B15E-4F94-8326-65E70C612319");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.Cruz));
        id = new Guid(@"03D0EA98-8F58-42B0-8AA3-BFF1452CD389");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.Cruceta));
        id = new Guid(@"641F999F-555D-487D-8875-DFA09ABE9299");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.Target));
        id = new Guid(@"D2F6D37E-2FDB-4EDD-BE2A-C2BC0C34062E");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.MiniRectangleWhite));
        id = new Guid(@"257BAC98-9AEC-476F-9FC8-D477C29DAAE3");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.MiniRectangleBlack));
        id = new Guid(@"4FA740F3-3D50-4C30-8618-7173CF201D7C");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.MiniRectangleRed));
        id = new Guid(@"DDA359E5-1D9A-4D70-BB2D-126BD85E4E4C");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.MiniRectangleGreen));
        id = new Guid(@"DEA0F2E1-B771-4480-8CC9-50C4F1C34397");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.MiniRectangleBlue));
        id = new Guid(@"95C200F6-1C2F-48F7-8E2F-C7EA81ACCC40");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.RectangleWhite));
        id = new Guid(@"D5DE47BB-5E3C-488E-AA5C-27DB847A9E50");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.RectangleBlack));
        id = new Guid(@"984CD078-7F02-4B04-B0A0-44C38A04BBC0");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.RectangleRed));
        id = new Guid(@"EC1380FA-3BE1-48E0-968E-40B0AAC44042");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.RectangleGreen));
        id = new Guid(@"3252F22F-26A3-40A7-9EDA-4F7799D9B5C1");
        symbolIds.Add(id);
        symbolsById.Add(id, new SymbolData(id, Resources.RectangleBlue));
    }

    /// <summary>
    /// Restaura el diseño desde un fichero.
    /// </summary>
    private void RestoreLayout()
    {
        // The saved dock layout is loaded only on the first call, and only if the export file
        // exists. Once layoutRestored is set below, later calls never reload it; they can only re-show
        // the data grid dock.
        if (!layoutRestored && LayoutFile != null && LayoutFile.Exists)
            barManager.LoadLayout(layoutFile.FullName);
        else if (isDataGridShown)
            ShowDataGridDock();

        layoutRestored = true;
        // The isDataGridShown flag is copied from the data grid bar's visibility after the restore.
        // LoadFeatureLayer fills the grid only while this flag is true, so a hidden grid is never
        // loaded.
        isDataGridShown = dataGridBar.Visible;
    }

    /// <summary>
    /// Actualiza la barra de estado de la tabla afectada.
    /// </summary>
    private void UpdateStatusBar()
    {
        if (SelectedMapTab != null)
        {
            ReadOnlyCollection<Feature> selection = SelectedMapTab.GetSelectionForLayer(LayerGrid.TableId);
            // This counts selected features outside the table shown in the grid. For example, 10
            // selected in total with 4 in the grid table gives 6.
            int otherSelectedCount = SelectedMapTab.GetSelectedFeatures().Count - selection.Count;
            int selectedLayerCount = SelectedMapTab.GetSelectedLayers().Count;
            dataGrid.SetDataGridStatusBarState(selection, otherSelectedCount, selectedLayerCount);
            return;
        }

        dataGrid.DisableFooter();
    }

    /// <summary>
    /// Actualiza la barra de la tabla afectada.
    /// </summary>
    private void UpdateCaption()
    {
        bool visibilityTable = false;

        if (Workspace != null)
            visibilityTable = Workspace.CheckDataGridTable() ||
                              Workspace.CheckDataGridByLayer();

        dataGrid.SetDataGridBarCaption(visibilityTable);
        dataGridDock.Text = dataGrid.BarText;
    }

    /// <summary>
    /// Set the caption for the workspace view selected.
    /// </summary>
    /// <param name="workspaceView">The workspace view selected.</param>
    internal static void UpdateDockTitle(MapWorkspaceControl workspaceView)
    {
        if (workspaceView == null)
            return;

        // The view must be hosted directly in a PanelDockContainer, or the cast throws.
        DockContainerItem dockItem = ((PanelDockContainer)workspaceView.Parent).DockContainerItem;

        // An asterisk after the name marks unsaved data or layout changes. Once both are clean the
        // plain name is restored.
        if (workspaceView.IsModified() || workspaceView.IsLayoutModified())
        {
            dockItem.Text = (workspaceView.GetDefinition().Name + @"*");
            return;
        }

        dockItem.Text = workspaceView.GetDefinition().Name;
    }

    #endregion Helpers

    #region IObjectInformation Members

    /// <summary>
    /// Precarga la información asociada a la vista.
    /// </summary>
    public void PreloadInfo()
    {
    }

    #endregion
}
