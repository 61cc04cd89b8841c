/*
 * Wraps one map feature layer together with the description of where its data comes from. The
 * layer is loaded either from an in-memory selectable table or through a data-source connection
 * held by a LayerSourceInfo. LoadLayer and FillTable open the connection only if it is closed.
 * While the load runs, they forward the layer's or adapter's loading events to this object's own
 * listener lists, then return the connection to its earlier state. UpdateTable writes the table
 * back through an adapter. The active flag, name, priority and style are cached in fields, so they
 * survive a reload; ApplyLayer refreshes them from the loaded layer.
 */
using Zalnonor.Common;
using Zalnonor.Common.Objects;
using Zalnonor.DotNetMap.CS;
using Zalnonor.DotNetMap.CS.CoordinateOperations;
using Zalnonor.DotNetMap.Data;
using Zalnonor.DotNetMap.Data.Features;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.DotNetMap.Geometries;
using Zalnonor.DotNetMap.Map.Layers;
using Zalnonor.DotNetMap.Map.Layers.Styles;
using Zalnonor.DotNetMap.Map.Selection;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.WinApp.Base;
using Zalnonor.SpatialManager.WinApp.Properties;
using System;
using System.Globalization;
using System.Threading;

/// <summary>
/// Getters read the live layer when one exists and fall back to cached fields otherwise. Setters
/// update both, so they work before LoadLayer has built a layer. Dispose disposes the held layer.
/// </summary>
internal sealed class ConnectedLayer : IDisposable
{
    /// <summary>
    /// Reference type for a layer that holds its own data. DetachFromDatabase switches to it, and
    /// LoadLayer clears the layer's connection string when it is set.
    /// </summary>
    private const ConnectionReferenceTypes EmbeddedReference = ConnectionReferenceTypes.None;

    /// <summary>
    /// Compared with a connection's State to decide whether LoadLayer or FillTable opened the
    /// connection and so must close it again.
    /// </summary>
    private const ConnectionState ClosedState = (ConnectionState)0;

    /// <summary>
    /// Mode passed to both CreateConnection calls in BuildConnection.
    /// </summary>
    private const Zalnonor.DotNetMap.Data.Providers.ConnectionMode DefaultConnectionMode = (Zalnonor.DotNetMap.Data.Providers.ConnectionMode)0;

    /// <summary>
    /// Data type given to the name, fill colour and line colour fields that AddStyleProperties
    /// creates.
    /// </summary>
    private const DataType TextDataType = (DataType)10;

    /// <summary>
    /// Data type of the opacity field, whose field default is 70.
    /// </summary>
    private const DataType IntegerDataType = (DataType)7;

    /// <summary>
    /// Data type of the thickness field, whose field default is 1.0.
    /// </summary>
    private const DataType DoubleDataType = (DataType)9;

    /// <summary>
    /// Leaves source null. SetSource must be called before HasConnection, LoadLayer or any other
    /// member that goes through GetSource.
    /// </summary>
    internal ConnectedLayer()
    {
    }

    /// <summary>
    /// In-memory layer: chains with the embedded reference type and an empty data source id. It
    /// then keeps the table, which LoadLayer wraps in a VectorLayer instead of opening a
    /// connection.
    /// </summary>
    internal ConnectedLayer(AppControl appControl, string layerName, SelectableFeatureTable memoryTable, Guid symbolId) : this(appControl, layerName, EmbeddedReference, Guid.Empty, symbolId)
    {
        this.memoryTable = memoryTable;
    }

    /// <summary>
    /// Connection-backed layer. The source built by the chained constructor is replaced by one that
    /// also carries the schema and feature class names. The given connection is attached, so
    /// LoadLayer will not build one.
    /// </summary>
    internal ConnectedLayer(AppControl appControl, string layerName, ConnectionReferenceTypes referenceType, Guid dataSourceId, Connection connection, string schemaName, string featureClassName, Guid symbolId) : this(appControl, layerName, referenceType, dataSourceId, symbolId)
    {
        this.source = new LayerSourceInfo(appControl, referenceType, dataSourceId, schemaName, featureClassName);
        this.source.SetConnection(connection);
    }

    /// <summary>
    /// Every constructor with arguments chains here. It throws the exception from LicenseGuard
    /// before any field is set when IsLicensed returns false. The source starts without schema or
    /// feature class names.
    /// </summary>
    internal ConnectedLayer(AppControl appControl, string layerName, ConnectionReferenceTypes referenceType, Guid dataSourceId, Guid symbolId) : base()
    {
        if (!LicenseGuard.IsLicensed())
        {
            throw LicenseGuard.CreateLicenseException();
        }
        this.appControl = appControl;
        this.layerName = layerName;
        this.symbolId = symbolId;
        this.source = new LayerSourceInfo(appControl, referenceType, dataSourceId, null, null);
    }

    /// <summary>
    /// The live layer's flag wins; the cached field only answers while no layer exists.
    /// </summary>
    internal bool IsLayerActive()
    {
        if (this.layer != null)
        {
            return ((Layer)this.layer).Active;
        }
        return this.active;
    }

    /// <summary>
    /// Cached so that LoadLayer with restoreSettings can reapply it to a newly built layer.
    /// </summary>
    internal void SetActive(bool value)
    {
        this.active = value;
        if (this.layer != null)
        {
            ((Layer)this.layer).Active = value;
        }
    }

    internal bool IsModified()
    {
        return this.modified;
    }

    /// <summary>
    /// Raises Changed only on a real transition, so setting true twice in a row notifies once.
    /// </summary>
    internal void SetModified(bool value)
    {
        if (this.modified != value)
        {
            this.modified = value;
            this.OnChanged(this, EventArgs.Empty);
        }
    }

    internal LayerSourceInfo GetSource()
    {
        return this.source;
    }

    internal void SetSource(LayerSourceInfo value)
    {
        this.source = value;
    }

    internal Guid GetSymbolId()
    {
        return this.symbolId;
    }

    /// <summary>
    /// True once a connection is attached, whether by a constructor, by SetConnection on the source
    /// or by LoadLayer through BuildConnection.
    /// </summary>
    internal bool HasConnection()
    {
        return this.GetSource().GetConnection() != null;
    }

    /// <summary>
    /// An empty Guid stands for no loaded layer.
    /// </summary>
    internal Guid GetLayerId()
    {
        if (this.GetLayer() != null)
        {
            return ((Layer)this.GetLayer()).Id;
        }
        return Guid.Empty;
    }

    /// <summary>
    /// Falls back to the cached name both when no layer exists and when the layer's Name is null.
    /// </summary>
    internal string GetLayerName()
    {
        if (this.layer != null)
        {
            if (((Layer)this.layer).Name != null)
            {
                return ((Layer)this.layer).Name;
            }
            return this.layerName;
        }
        else
        {
            return this.layerName;
        }
    }

    internal void SetLayerName(string value)
    {
        this.layerName = value;
        if (this.layer != null)
        {
            ((Layer)this.layer).Name = value;
        }
    }

    /// <summary>
    /// Unlike the other getters, reads only the live layer, so a layer must exist; the priority
    /// field is not consulted here.
    /// </summary>
    internal int GetPriority()
    {
        return ((RenderLayer)this.layer).Priority;
    }

    internal void SetPriority(int value)
    {
        this.priority = value;
        if (this.layer != null)
        {
            ((RenderLayer)this.layer).Priority = value;
        }
    }

    /// <summary>
    /// Returns SRID 0 when no layer exists. GetTransformation and CreateStyledReader treat any
    /// value at or below 0 as unknown and substitute their default.
    /// </summary>
    internal SpatialReferenceId GetSrid()
    {
        FeatureLayer featureLayer = this.layer;
        if (featureLayer != null)
        {
            return ((FeatureTable)featureLayer.FeatureTable).Srid;
        }
        return new SpatialReferenceId(0);
    }

    /// <summary>
    /// Returns an empty string while appControl is unset. Returns the unknown-CRS resource text
    /// when the collection has no entry for the SRID, as can happen for the 0 returned without a
    /// layer.
    /// </summary>
    internal string GetCrsName()
    {
        if (this.appControl != null)
        {
            CoordinateReferenceSystem crs = CoordinateReferenceSystemCollection.GetCrs(this.GetSrid().Value);
            if (crs == null)
            {
                return Resources.strCRSUnknown;
            }
            return crs.Name;
        }
        else
        {
            return string.Empty;
        }
    }

    /// <summary>
    /// Returns a clone, so callers can change it without touching the layer. Returns null when the
    /// layer is null or is not a VectorLayer.
    /// </summary>
    internal VectorStyle GetStyleCopy()
    {
        VectorLayer vectorLayer = this.layer as VectorLayer;
        if (vectorLayer != null)
        {
            return vectorLayer.Style.Clone() as VectorStyle;
        }
        return null;
    }

    /// <summary>
    /// Ignored entirely, including the cached field, when the layer is not a VectorLayer.
    /// </summary>
    internal void SetStyle(VectorStyle value)
    {
        VectorLayer vectorLayer = this.layer as VectorLayer;
        if (vectorLayer != null)
        {
            this.style = value;
            vectorLayer.Style = value;
        }
    }

    internal FeatureLayer GetLayer()
    {
        return this.layer;
    }

    /// <summary>
    /// Replaces the reference without refreshing the cached fields. In LoadLayer, a layer set here
    /// survives only as the source of the SRID codes copied into the new VectorLayer.
    /// </summary>
    internal void SetLayer(FeatureLayer value)
    {
        this.layer = value;
    }

    /// <summary>
    /// Disposes the held layer through ReleaseResources.
    /// </summary>
    public void Dispose()
    {
        this.ReleaseResources(true);
        GC.SuppressFinalize(this);
    }

    /// <summary>
    /// Appends five properties to the feature under the given field names: the layer name, the
    /// style's fill colour, line colour, fill opacity and line thickness. Each colour value is the
    /// red, green and blue components, each formatted with the same format string and joined in
    /// that order. Thickness is -1 when the edge is not visible. Each GetStyleCopy call clones the
    /// style again and needs a VectorLayer.
    /// </summary>
    internal void AddStyleProperties(Feature feature, string nameField, string fillColorField, string lineColorField, string opacityField, string thicknessField)
    {
        // The name property keeps its field default, the layer name. The other four defaults are
        // overwritten below.
        FeatureProperty nameProperty = new FeatureProperty(new Field(nameField, TextDataType, 0, this.GetLayerName(), false, false));
        FeatureProperty fillColorProperty = new FeatureProperty(new Field(fillColorField, TextDataType, 0, string.Empty, false, false));
        FeatureProperty lineColorProperty = new FeatureProperty(new Field(lineColorField, TextDataType, 0, string.Empty, false, false));
        FeatureProperty opacityProperty = new FeatureProperty(new Field(opacityField, IntegerDataType, 0, 70, false, false));
        FeatureProperty thicknessProperty = new FeatureProperty(new Field(thicknessField, DoubleDataType, 0, 1.0, false, false));
        // Components are formatted with a format string from StringTable and concatenated with no
        // separator.
        string fillRed = this.GetStyleCopy().Fill.BackColor.Red.ToString(StringTable.ctw(-2106714580));
        string fillGreen = this.GetStyleCopy().Fill.BackColor.Green.ToString(StringTable.ctw(-2106714580));
        fillColorProperty.Value = fillRed + fillGreen + this.GetStyleCopy().Fill.BackColor.Blue.ToString(StringTable.ctw(-2106714580));
        string lineRed = this.GetStyleCopy().Line.Color.Red.ToString(StringTable.ctw(-2106714580));
        string lineGreen = this.GetStyleCopy().Line.Color.Green.ToString(StringTable.ctw(-2106714580));
        lineColorProperty.Value = lineRed + lineGreen + this.GetStyleCopy().Line.Color.Blue.ToString(StringTable.ctw(-2106714580));
        opacityProperty.Value = this.GetStyleCopy().Fill.Opacity;
        // Edge visibility decides whether the real line thickness or the -1 marker is stored.
        if (this.GetStyleCopy().Edge.Visible)
        {
            thicknessProperty.Value = this.GetStyleCopy().Line.Thickness;
        }
        else
        {
            thicknessProperty.Value = -1;
        }
        feature.Properties.Add(nameProperty);
        feature.Properties.Add(fillColorProperty);
        feature.Properties.Add(lineColorProperty);
        feature.Properties.Add(opacityProperty);
        feature.Properties.Add(thicknessProperty);
    }

    /// <summary>
    /// Does nothing when the layer is already embedded. Otherwise it clears the stored and layer
    /// connection strings, makes the feature table editable and marks the layer modified, which
    /// raises Changed. Requires a loaded layer.
    /// </summary>
    internal void DetachFromDatabase()
    {
        if (this.GetSource().GetReferenceType() != EmbeddedReference)
        {
            this.GetSource().SetReferenceType(EmbeddedReference);
            this.GetSource().SetConnectionString(string.Empty);
            ((FeatureTable)this.GetLayer().FeatureTable).Editable.Value = true;
            ((RenderLayer)this.GetLayer()).ConnectionString = string.Empty;
            this.SetModified(true);
        }
    }

    /// <summary>
    /// Looks up the source and target CRS by SRID, using defaultSrid when the layer's SRID is 0 or
    /// negative. It returns null when the source CRS is unknown, otherwise the default
    /// transformation among those available for the pair. For example, layer SRID 0 with
    /// defaultSrid 25 and targetSrid 40 looks up CRS 25 and 40.
    /// </summary>
    internal CoordinateTransformation GetTransformation(int defaultSrid, int targetSrid)
    {
        CoordinateTransformation result = null;
        int sourceSrid = this.GetSrid().Value;
        if (sourceSrid <= 0)
        {
            sourceSrid = defaultSrid;
        }
        CoordinateReferenceSystem sourceCrs = CoordinateReferenceSystemCollection.GetCrs(sourceSrid);
        CoordinateReferenceSystem targetCrs = CoordinateReferenceSystemCollection.GetCrs(targetSrid);
        if (sourceCrs != null)
        {
            // Only the source CRS is checked for null before the lookup.
            result = CoordinateTransformationCollection.GetAvailableTransformationsFor(sourceCrs, targetCrs).GetDefaultTransformation(sourceCrs, targetCrs);
        }
        return result;
    }

    /// <summary>
    /// Builds a reprojected, styled copy of the layer. Each feature read is cloned, given the five
    /// style properties and added to a new table, and a reader over that table is returned. Because
    /// clones are changed, the layer's own features stay untouched. Returns null, dropping the
    /// partial table, if the reader reports Cancel during the loop.
    /// </summary>
    internal FeatureReader CreateStyledReader(int defaultSrid, int targetSrid, string nameField, string fillColorField, string lineColorField, string opacityField, string thicknessField)
    {
        FeatureTable featureTable = new FeatureTable();
        FeatureReader featureReader = ((FeatureTable)this.GetLayer().FeatureTable).CreateFeatureReader();
        // A new CRS collection supplies the reader's source and destination systems by SRID index.
        // The transformation itself comes from the static lookup in GetTransformation.
        CoordinateReferenceSystemCollection crsCollection = new CoordinateReferenceSystemCollection(true);
        int sourceSrid = this.GetSrid().Value;
        // Same defaulting as GetTransformation, so both resolve the same source SRID.
        if (sourceSrid <= 0)
        {
            sourceSrid = defaultSrid;
        }
        CoordinateReferenceSystem sourceCrs = crsCollection[sourceSrid];
        CoordinateReferenceSystem destinationCrs = crsCollection[targetSrid];
        featureReader.SetCRStransformation(this.GetTransformation(defaultSrid, targetSrid), sourceCrs, destinationCrs);
        while (featureReader.ReadNext())
        {
            // Cancel is checked after each successful read, so a cancel stops before the current
            // feature is added.
            if (featureReader.Cancel)
            {
                return null;
            }
            Feature feature = featureReader.Feature.Clone();
            this.AddStyleProperties(feature, nameField, fillColorField, lineColorField, opacityField, thicknessField);
            featureTable.Add(feature);
        }
        return featureTable.CreateFeatureReader();
    }

    /// <summary>
    /// Builds the map layer. With an in-memory table it just wraps that table. Otherwise it ensures
    /// a connection, opens it if closed and finds the feature class by schema and name. It builds a
    /// TilesLayer for imagery classes and a VectorLayer otherwise, copies scale limits, SRIDs and
    /// the connection string, then loads data for the extent. Returns false on cancel, before
    /// settings are restored or ApplyLayer runs.
    /// </summary>
    internal bool LoadLayer(AppControl appControl, bool restoreSettings, BoundingBox extent, int mapSrid, int renderSrid)
    {
        FeatureClass featureClass = null;
        ImageryFeatureClass imageryFeatureClass = null;
        VectorLayer vectorLayer = null;
        TilesLayer tilesLayer = null;
        this.appControl = appControl;
        this.GetSource().SetAppControl(appControl);
        // The in-memory path skips all connection, SRID and event handling.
        if (this.memoryTable != null)
        {
            this.layer = new VectorLayer(this.layerName, this.memoryTable);
        }
        else
        {
            if (this.GetSource().GetConnection() == null)
            {
                // Built lazily from the stored connection string, or else from the configuration
                // file.
                this.GetSource().SetConnection(this.BuildConnection());
            }
            // Ensures a layer exists whose SRID codes the vector branch below can copy. A layer
            // set earlier keeps its codes but gets an empty table.
            if (this.layer == null)
            {
                this.layer = new VectorLayer(this.layerName, Guid.NewGuid());
            }
            else
            {
                this.layer.FeatureTable = new SelectableFeatureTable();
            }
            // State is remembered so that the connection is closed afterwards only if it was
            // opened here.
            ConnectionState state = this.GetSource().GetConnection().State;
            if (state == ClosedState)
            {
                this.GetSource().GetConnection().Open();
            }
            // The Schemas and FeatureClasses indexers locate the feature class by the names stored
            // in the source.
            featureClass = this.GetSource().GetConnection().Schemas[this.GetSource().GetSchemaName()].FeatureClasses[this.GetSource().GetFeatureClassName()];
            if (featureClass is ImageryFeatureClass)
            {
                tilesLayer = new TilesLayer(this.layerName, this.source.GetConnection(), this.source.GetSchemaName(), this.source.GetFeatureClassName(), false, Guid.NewGuid(), string.Empty);
                imageryFeatureClass = featureClass as ImageryFeatureClass;
                tilesLayer.ImageryUriPattern = imageryFeatureClass.ImageryUriPattern;
                tilesLayer.ImageryWorldHeightField = imageryFeatureClass.ImageryHeightField;
                tilesLayer.ImageryWorldWidthField = imageryFeatureClass.ImageryWidthField;
                tilesLayer.ImageryCacheSelectorField = imageryFeatureClass.ImageryCacheSelectorField;
                this.layer = tilesLayer;
            }
            else
            {
                // The new layer inherits source, render and transformation codes from the previous
                // or placeholder layer. RenderSridCode is overwritten with renderSrid further
                // down.
                vectorLayer = new VectorLayer(this.layerName, this.source.GetConnection(), this.source.GetSchemaName(), this.source.GetFeatureClassName(), false, Guid.NewGuid());
                ((RenderLayer)vectorLayer).SourceSridCode = ((RenderLayer)this.layer).SourceSridCode;
                ((RenderLayer)vectorLayer).RenderSridCode = ((RenderLayer)this.layer).RenderSridCode;
                ((RenderLayer)vectorLayer).RenderTransformationCode = ((RenderLayer)this.layer).RenderTransformationCode;
                this.layer = vectorLayer;
            }
            ((RenderLayer)this.layer).MinDisplayScale = featureClass.MinDisplayScale;
            ((RenderLayer)this.layer).MaxDisplayScale = featureClass.MaxDisplayScale;
            // UpdateByView follows whether the connection implements IConnectionReadByView.
            this.layer.UpdateByView = this.source.GetConnection() is IConnectionReadByView;
            ((RenderLayer)this.layer).ConnectionString = this.GetSource().GetConnection().ConnectionString;
            // Imagery layers receive only the feature class SRID. Vector layers also get the map
            // and render SRIDs, become selectable and take the symbol id.
            if (tilesLayer != null)
            {
                tilesLayer.Srid = featureClass.FeatureClassSrid;
            }
            else
            {
                ((FeatureTable)vectorLayer.FeatureTable).SourceSrid = featureClass.FeatureClassSrid;
                ((RenderLayer)vectorLayer).MapSridCode = mapSrid;
                ((RenderLayer)vectorLayer).RenderSridCode = renderSrid;
                vectorLayer.Selectable = true;
                vectorLayer.Style.SymbolId = this.symbolId;
            }
            // Subscribes just before LoadData so progress, steps and warnings reach this object's
            // listeners. Unsubscribes right after, so the layer keeps no references to these
            // handlers.
            this.layer.BeginLoading += this.OnBeginLoading;
            this.layer.FeatureLoaded += this.OnFeatureLoaded;
            this.layer.EndLoading += this.OnEndLoading;
            this.layer.WarningExceptionThrown += this.OnWarningExceptionThrown;
            this.layer.StepStarted += this.OnStepStarted;
            this.layer.LoadData(extent);
            ((FeatureTable)this.layer.FeatureTable).SourceSrid = featureClass.FeatureClassSrid;
            if (((RenderLayer)this.layer).SourceSridCode != 0)
            {
                ((RenderLayer)this.layer).SourceSridCode = ((RenderLayer)this.layer).SourceSridCode;
            }
            this.layer.BeginLoading -= this.OnBeginLoading;
            this.layer.FeatureLoaded -= this.OnFeatureLoaded;
            this.layer.EndLoading -= this.OnEndLoading;
            this.layer.WarningExceptionThrown -= this.OnWarningExceptionThrown;
            this.layer.StepStarted -= this.OnStepStarted;
            // Returns the connection to the state it was found in.
            if (state == ClosedState)
            {
                this.GetSource().GetConnection().Close();
            }
            // A cancelled load returns false with the layer field already holding the new layer
            // while the cached fields keep their old values.
            if (this.layer.CancelLoadingFeatures)
            {
                return false;
            }
        }
        // Embedded layers, including in-memory ones, keep no connection string.
        if (this.GetSource().GetReferenceType() == EmbeddedReference)
        {
            ((RenderLayer)this.layer).ConnectionString = string.Empty;
        }
        if (vectorLayer != null)
        {
            // A style that arrives without a symbol gets this object's symbol id.
            if (vectorLayer.Style.SymbolId.Equals(Guid.Empty))
            {
                vectorLayer.Style.SymbolId = this.symbolId;
            }
        }
        // With true, the cached active flag, name, priority and style are pushed onto the new
        // layer, so a reload keeps earlier settings. With false, the loaded layer's own values win
        // and ApplyLayer caches them. The style is restored only when a VectorLayer was built from
        // a connection, because vectorLayer stays null on the in-memory path.
        if (restoreSettings)
        {
            ((Layer)this.layer).Active = this.active;
            ((Layer)this.layer).Name = this.layerName;
            ((RenderLayer)this.layer).Priority = this.priority;
            if (vectorLayer != null)
            {
                vectorLayer.Style = this.style;
            }
        }
        // Copies the layer's settings back into the cached fields.
        this.ApplyLayer(this.layer);
        return true;
    }

    /// <summary>
    /// Reloads the whole feature class into a new SelectableFeatureTable through an adapter and
    /// swaps it into the existing layer. Requires a layer and an attached connection. The layer
    /// SRID is refreshed from the feature class first. Returns false if the adapter reports Cancel,
    /// leaving the previous table in place.
    /// </summary>
    internal bool FillTable(AppControl appControl)
    {
        VectorLayer vectorLayer = this.layer as VectorLayer;
        TilesLayer tilesLayer = this.layer as TilesLayer;
        this.appControl = appControl;
        this.GetSource().SetAppControl(appControl);
        ConnectionState state = this.GetSource().GetConnection().State;
        if (state == ClosedState)
        {
            this.GetSource().GetConnection().Open();
        }
        if (vectorLayer != null)
        {
            vectorLayer.Srid = this.GetSource().GetConnection().Schemas[this.GetSource().GetSchemaName()].FeatureClasses[this.GetSource().GetFeatureClassName()].FeatureClassSrid;
        }
        else
        {
            if (tilesLayer != null)
            {
                tilesLayer.Srid = this.GetSource().GetConnection().Schemas[this.GetSource().GetSchemaName()].FeatureClasses[this.GetSource().GetFeatureClassName()].FeatureClassSrid;
            }
        }
        // Returned to its original state before the adapter is created.
        if (state == ClosedState)
        {
            this.GetSource().GetConnection().Close();
        }
        FeatureTableAdapter featureTableAdapter = this.GetSource().GetConnection().CreateFeatureTableAdapter(this.GetSource().GetSchemaName(), this.GetSource().GetFeatureClassName());
        // Adapter events are routed to the same loading notifications as in LoadLayer, and only
        // for the duration of Fill.
        featureTableAdapter.BeginFilling += this.OnBeginLoading;
        featureTableAdapter.FillFeatureProcessed += this.OnFeatureLoaded;
        featureTableAdapter.EndFilling += this.OnEndLoading;
        featureTableAdapter.WarningExceptionThrown += this.OnWarningExceptionThrown;
        featureTableAdapter.StepStarted += this.OnStepStarted;
        SelectableFeatureTable featureTable = new SelectableFeatureTable();
        featureTableAdapter.Fill(featureTable);
        featureTableAdapter.BeginFilling -= this.OnBeginLoading;
        featureTableAdapter.FillFeatureProcessed -= this.OnFeatureLoaded;
        featureTableAdapter.EndFilling -= this.OnEndLoading;
        featureTableAdapter.WarningExceptionThrown -= this.OnWarningExceptionThrown;
        featureTableAdapter.StepStarted -= this.OnStepStarted;
        if (featureTableAdapter.Cancel)
        {
            return false;
        }
        // The new table replaces the old one only after a fill that was not cancelled.
        if (vectorLayer != null)
        {
            vectorLayer.FeatureTable = featureTable;
        }
        else
        {
            if (tilesLayer != null)
            {
                tilesLayer.FeatureTable = featureTable;
            }
        }
        return true;
    }

    /// <summary>
    /// Writes the layer's feature table back to the feature class through an adapter, forwarding
    /// begin, end and per-feature update events while Update runs. Unlike FillTable, it neither
    /// opens nor closes the connection. Returns the adapter's Cancel flag, so true means cancelled,
    /// the opposite sense of the results of LoadLayer and FillTable.
    /// </summary>
    internal bool UpdateTable()
    {
        FeatureTableAdapter featureTableAdapter = this.GetSource().GetConnection().CreateFeatureTableAdapter(this.GetSource().GetSchemaName(), this.GetSource().GetFeatureClassName());
        featureTableAdapter.BeginUpdating += this.OnBeginUpdating;
        featureTableAdapter.EndUpdating += this.OnEndUpdating;
        featureTableAdapter.UpdateFeatureProcessed += this.OnFeatureUpdated;
        featureTableAdapter.Update((FeatureTable)this.GetLayer().FeatureTable);
        featureTableAdapter.BeginUpdating -= this.OnBeginUpdating;
        featureTableAdapter.EndUpdating -= this.OnEndUpdating;
        featureTableAdapter.UpdateFeatureProcessed -= this.OnFeatureUpdated;
        return featureTableAdapter.Cancel;
    }

    /// <summary>
    /// A non-empty stored connection string takes priority. Otherwise the connection is created
    /// from the source's configuration file and given the stored parameter text when that text is
    /// not empty. The FileAdapter is constructed in both cases, so GetConfigFile must succeed even
    /// when a connection string exists.
    /// </summary>
    private Connection BuildConnection()
    {
        Connection result = null;
        FileAdapter fileAdapter = new FileAdapter(this.GetSource().GetConfigFile().FullName);
        if (!string.IsNullOrEmpty(this.GetSource().GetConnectionString()))
        {
            result = this.appControl.CnnManager.CreateConnection(this.GetSource().GetConnectionString(), DefaultConnectionMode);
        }
        else
        {
            result = this.appControl.CnnManager.CreateConnection(fileAdapter, DefaultConnectionMode);
            string text = this.GetParametersText();
            if (text.Length != 0)
            {
                result.SetParameters(text);
            }
        }
        return result;
    }

    private string GetParametersText()
    {
        return this.GetSource().GetParametersText();
    }

    /// <summary>
    /// Stores the layer and caches its active flag, name, priority and a cloned style. Later
    /// setters and a reload with restoreSettings start from these values.
    /// </summary>
    private void ApplyLayer(FeatureLayer value)
    {
        this.layer = value;
        this.active = ((Layer)value).Active;
        this.layerName = ((Layer)value).Name;
        this.priority = ((RenderLayer)value).Priority;
        VectorLayer vectorLayer = value as VectorLayer;
        if (vectorLayer != null)
        {
            this.style = vectorLayer.Style.Clone() as VectorStyle;
        }
    }

    /// <summary>
    /// Only the held layer is released, and only when disposing is true.
    /// </summary>
    protected void ReleaseResources(bool disposing)
    {
        if (disposing)
        {
            if (this.layer != null)
            {
                ((Layer)this.layer).Dispose();
            }
        }
    }

    /// <summary>
    /// Lock-free add: combines with the current list and retries CompareExchange until no other
    /// thread has replaced the field in between. Each Add and Remove method in this class uses the
    /// same loop on its own field.
    /// </summary>
    internal void AddBeginLoadingHandler(EventHandler value)
    {
        EventHandler eventHandler = this.beginLoading;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler combined = (EventHandler)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.beginLoading, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    /// <summary>
    /// Same retry loop with Delegate.Remove; removing a handler that is not in the list leaves the
    /// list unchanged.
    /// </summary>
    internal void RemoveBeginLoadingHandler(EventHandler value)
    {
        EventHandler eventHandler = this.beginLoading;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler removed = (EventHandler)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.beginLoading, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    /// <summary>
    /// Re-raises with this object as sender and empty args, so listeners do not see which layer or
    /// adapter fired.
    /// </summary>
    private void OnBeginLoading(object sender, EventArgs e)
    {
        if (this.beginLoading != null)
        {
            this.beginLoading(this, EventArgs.Empty);
        }
    }

    internal void AddBeginUpdatingHandler(EventHandler value)
    {
        EventHandler eventHandler = this.beginUpdating;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler combined = (EventHandler)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.beginUpdating, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    internal void RemoveBeginUpdatingHandler(EventHandler value)
    {
        EventHandler eventHandler = this.beginUpdating;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler removed = (EventHandler)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.beginUpdating, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    private void OnBeginUpdating(object sender, EventArgs e)
    {
        if (this.beginUpdating != null)
        {
            this.beginUpdating(this, EventArgs.Empty);
        }
    }

    internal void AddChangedHandler(EventHandler value)
    {
        EventHandler eventHandler = this.changed;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler combined = (EventHandler)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.changed, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    internal void RemoveChangedHandler(EventHandler value)
    {
        EventHandler eventHandler = this.changed;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler removed = (EventHandler)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.changed, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    /// <summary>
    /// Raised from SetModified whenever the modified flag actually changes.
    /// </summary>
    private void OnChanged(object sender, EventArgs e)
    {
        if (this.changed != null)
        {
            this.changed(this, EventArgs.Empty);
        }
    }

    internal void AddEndLoadingHandler(EventHandler value)
    {
        EventHandler eventHandler = this.endLoading;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler combined = (EventHandler)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.endLoading, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    internal void RemoveEndLoadingHandler(EventHandler value)
    {
        EventHandler eventHandler = this.endLoading;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler removed = (EventHandler)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.endLoading, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    private void OnEndLoading(object sender, EventArgs e)
    {
        if (this.endLoading != null)
        {
            this.endLoading(this, EventArgs.Empty);
        }
    }

    internal void AddEndUpdatingHandler(EventHandler value)
    {
        EventHandler eventHandler = this.endUpdating;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler combined = (EventHandler)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.endUpdating, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    internal void RemoveEndUpdatingHandler(EventHandler value)
    {
        EventHandler eventHandler = this.endUpdating;
        EventHandler eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler removed = (EventHandler)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler>(ref this.endUpdating, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    private void OnEndUpdating(object sender, EventArgs e)
    {
        if (this.endUpdating != null)
        {
            this.endUpdating(this, EventArgs.Empty);
        }
    }

    internal void AddFeatureLoadedHandler(EventHandler<FeatureProcessedEventArgs> value)
    {
        EventHandler<FeatureProcessedEventArgs> eventHandler = this.featureLoaded;
        EventHandler<FeatureProcessedEventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<FeatureProcessedEventArgs> combined = (EventHandler<FeatureProcessedEventArgs>)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler<FeatureProcessedEventArgs>>(ref this.featureLoaded, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    internal void RemoveFeatureLoadedHandler(EventHandler<FeatureProcessedEventArgs> value)
    {
        EventHandler<FeatureProcessedEventArgs> eventHandler = this.featureLoaded;
        EventHandler<FeatureProcessedEventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<FeatureProcessedEventArgs> removed = (EventHandler<FeatureProcessedEventArgs>)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler<FeatureProcessedEventArgs>>(ref this.featureLoaded, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    /// <summary>
    /// Passes the original args through, so listeners get the per-feature data, but with this
    /// object as sender.
    /// </summary>
    private void OnFeatureLoaded(object sender, FeatureProcessedEventArgs e)
    {
        if (this.featureLoaded != null)
        {
            this.featureLoaded(this, e);
        }
    }

    internal void AddFeatureUpdatedHandler(EventHandler<FeatureProcessedEventArgs> value)
    {
        EventHandler<FeatureProcessedEventArgs> eventHandler = this.featureUpdated;
        EventHandler<FeatureProcessedEventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<FeatureProcessedEventArgs> combined = (EventHandler<FeatureProcessedEventArgs>)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler<FeatureProcessedEventArgs>>(ref this.featureUpdated, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    internal void RemoveFeatureUpdatedHandler(EventHandler<FeatureProcessedEventArgs> value)
    {
        EventHandler<FeatureProcessedEventArgs> eventHandler = this.featureUpdated;
        EventHandler<FeatureProcessedEventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<FeatureProcessedEventArgs> removed = (EventHandler<FeatureProcessedEventArgs>)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler<FeatureProcessedEventArgs>>(ref this.featureUpdated, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    private void OnFeatureUpdated(object sender, FeatureProcessedEventArgs e)
    {
        if (this.featureUpdated != null)
        {
            this.featureUpdated(this, e);
        }
    }

    internal void AddStepStartedHandler(EventHandler<StepStartedEventArgs> value)
    {
        EventHandler<StepStartedEventArgs> eventHandler = this.stepStarted;
        EventHandler<StepStartedEventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<StepStartedEventArgs> combined = (EventHandler<StepStartedEventArgs>)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler<StepStartedEventArgs>>(ref this.stepStarted, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    internal void RemoveStepStartedHandler(EventHandler<StepStartedEventArgs> value)
    {
        EventHandler<StepStartedEventArgs> eventHandler = this.stepStarted;
        EventHandler<StepStartedEventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<StepStartedEventArgs> removed = (EventHandler<StepStartedEventArgs>)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler<StepStartedEventArgs>>(ref this.stepStarted, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    /// <summary>
    /// Unlike the other forwarders, keeps the original sender.
    /// </summary>
    private void OnStepStarted(object sender, StepStartedEventArgs e)
    {
        if (this.stepStarted != null)
        {
            this.stepStarted(sender, e);
        }
    }

    internal void AddWarningExceptionThrownHandler(EventHandler<WarningExceptionThrownEventArgs> value)
    {
        EventHandler<WarningExceptionThrownEventArgs> eventHandler = this.warningExceptionThrown;
        EventHandler<WarningExceptionThrownEventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<WarningExceptionThrownEventArgs> combined = (EventHandler<WarningExceptionThrownEventArgs>)Delegate.Combine(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler<WarningExceptionThrownEventArgs>>(ref this.warningExceptionThrown, combined, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    internal void RemoveWarningExceptionThrownHandler(EventHandler<WarningExceptionThrownEventArgs> value)
    {
        EventHandler<WarningExceptionThrownEventArgs> eventHandler = this.warningExceptionThrown;
        EventHandler<WarningExceptionThrownEventArgs> eventHandler2;
        do
        {
            eventHandler2 = eventHandler;
            EventHandler<WarningExceptionThrownEventArgs> removed = (EventHandler<WarningExceptionThrownEventArgs>)Delegate.Remove(eventHandler2, value);
            eventHandler = Interlocked.CompareExchange<EventHandler<WarningExceptionThrownEventArgs>>(ref this.warningExceptionThrown, removed, eventHandler2);
        }
        while (eventHandler != eventHandler2);
    }

    /// <summary>
    /// When the provider can insert, any warning marks the layer modified. Warnings for a modified
    /// layer are rewrapped as a DataWarningException. The first such warning gets an appended
    /// resource note formatted with the layer name; warningNoteAdded keeps it from repeating for
    /// this object's lifetime. Warnings for an unmodified layer pass through unchanged. The
    /// original sender is kept, and an attached connection is required.
    /// </summary>
    private void OnWarningExceptionThrown(object sender, WarningExceptionThrownEventArgs e)
    {
        if (this.source.GetConnection().Provider.Capabilites.CanInsert)
        {
            this.SetModified(true);
        }
        if (this.warningExceptionThrown != null)
        {
            if (this.modified)
            {
                string message = e.Message;
                if (!this.warningNoteAdded)
                {
                    message = message + Environment.NewLine + Environment.NewLine + string.Format(CultureInfo.CurrentCulture, Resources.strLayerDoesNotIncludeSameDataAsDataSource, this.GetLayerName());
                    this.warningNoteAdded = true;
                }
                this.warningExceptionThrown(sender, new WarningExceptionThrownEventArgs(new DataWarningException(message)));
                return;
            }
            this.warningExceptionThrown(sender, e);
        }
    }

    /// <summary>
    /// Cached active flag; answers while no layer exists and is reapplied when LoadLayer restores
    /// settings.
    /// </summary>
    private bool active;

    private AppControl appControl;

    /// <summary>
    /// Set after the data-source note is first appended to a warning; nothing in this class clears
    /// it.
    /// </summary>
    private bool warningNoteAdded;

    /// <summary>
    /// Dirty flag. Set through SetModified by DetachFromDatabase and by warnings from
    /// inserting-capable providers, and each change raises Changed.
    /// </summary>
    private bool modified;

    private LayerSourceInfo source;

    private Guid symbolId;

    /// <summary>
    /// Non-null only for in-memory layers, where it makes LoadLayer skip the connection path.
    /// </summary>
    private SelectableFeatureTable memoryTable;

    /// <summary>
    /// The live map layer, replaced by LoadLayer with a VectorLayer or TilesLayer.
    /// </summary>
    private FeatureLayer layer;

    /// <summary>
    /// Cached priority, written to the layer by SetPriority and by LoadLayer on restore;
    /// GetPriority ignores it.
    /// </summary>
    private int priority;

    /// <summary>
    /// Cached style clone reapplied on restore; null until a VectorLayer is applied or SetStyle
    /// succeeds.
    /// </summary>
    private VectorStyle style;

    /// <summary>
    /// Listener lists like this one back the Add and Remove methods and are raised by the private
    /// On methods.
    /// </summary>
    private EventHandler beginLoading;

    private EventHandler beginUpdating;

    private EventHandler changed;

    private EventHandler endLoading;

    private EventHandler endUpdating;

    private EventHandler<FeatureProcessedEventArgs> featureLoaded;

    private EventHandler<FeatureProcessedEventArgs> featureUpdated;

    private EventHandler<StepStartedEventArgs> stepStarted;

    private EventHandler<WarningExceptionThrownEventArgs> warningExceptionThrown;

    /// <summary>
    /// Starts empty rather than null, so GetLayerName on an object from the parameterless
    /// constructor returns an empty string.
    /// </summary>
    private string layerName = string.Empty;
}
