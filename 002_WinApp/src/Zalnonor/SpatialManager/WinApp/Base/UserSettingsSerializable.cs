/*
 * Holds per-user settings for window placement, map drawing and selection, grid behaviour, default
 * paths, ribbon visibility and datasource opening, with defaults set in the constructor and field
 * initializers. LoadProperties and SaveProperties override hooks of the generic base.
 * LoadProperties copies every persisted value from a deserialized instance onto this one,
 * including the proxy values kept in the base, and then calls the base. SaveProperties swaps in
 * the restore bounds for a maximized window before calling the base. The restore bounds are
 * write-only and never serialized, so they affect output only through that swap.
 */
namespace Zalnonor.SpatialManager.WinApp.Base
{
    using Zalnonor.DotNetMap.UI.Forms;
    using Zalnonor.SpatialManager.Common;
    using Zalnonor.SpatialManager.DataSources;
    using Zalnonor.SpatialManager.WinApp.Workspaces;
    using System;
    using System.Drawing;
    using System.Drawing.Drawing2D;
    using System.Xml.Serialization;

    /// <summary>
    /// The base type is given this class as its type argument, so its LoadProperties hook receives
    /// a UserSettingsSerializable and can read the members declared here.
    /// </summary>
    public class UserSettingsSerializable : UserSettingsSerializable<UserSettingsSerializable>
    {
        private bool autoScrollLayerDataGrid;
        private DefaultOpenModeEnum datasourcesDefaultOpenMode;
        private string defaultDatagridExportPath;
        private string defaultMapPath;
        private string defaultSymbolPath;
        /// <summary>
        /// Only this field gets an initializer. Fields set neither here nor in the constructor keep
        /// type defaults: paths are null, imagery sizes are 0, the restore bounds are Point.Empty
        /// and Size.Empty, and the feature background colour is ARGB 0 (transparent black).
        /// </summary>
        private bool ribbonVisible = true;
        private GridToMapSelectionBehaviourEnum gridToMapSelectionBehaviour;
        private int imagerySelectHeight;
        private int imagerySelectWidth;
        private MapControlSelectionMethods mapAreaSelectionMethod;
        /// <summary>
        /// Colours are kept as ARGB integers so they serialize as plain numbers. Color.FromArgb
        /// turns them back into colours.
        /// </summary>
        private int mapBackgroundColor;
        private int mapFeatureBackgroundColor;
        private int mapFeatureLineColor;
        private Guid mapFeatureSymbolId;
        private SelectionLayerScopeEnum mapSelectionLayerScope;
        private SmoothingMode mapSmoothingMode;
        private Point restoreBoundsLocation;
        private Size restoreBoundsSize;
        private Point windowLocation;
        private bool windowMaximized;
        private Size windowSize;

        /// <summary>
        /// Sets the values a new instance starts with, before any loaded values overwrite them.
        /// </summary>
        internal UserSettingsSerializable()
        {
            this.windowLocation = new Point(0, 0);
            // A new instance places the window at the screen origin with an 800 by 600 size.
            this.windowSize = new Size(800, 600);
            this.mapBackgroundColor = Color.White.ToArgb();
            this.mapFeatureLineColor = Color.Black.ToArgb();
            // The default feature symbol is named by a fixed GUID, so it must match a symbol known
            // elsewhere in the program.
            this.mapFeatureSymbolId = new Guid("{299EE258-E9C5-418f-A5B9-C75F11176800}");
            this.mapSmoothingMode = SmoothingMode.AntiAlias;
            this.mapAreaSelectionMethod = MapControlSelectionMethods.Drag;
            this.mapSelectionLayerScope = SelectionLayerScopeEnum.All;
            this.gridToMapSelectionBehaviour = GridToMapSelectionBehaviourEnum.Center;
            this.autoScrollLayerDataGrid = true;
            this.datasourcesDefaultOpenMode = DefaultOpenModeEnum.Ask;
        }

        public bool AutoScrollLayerDataGrid
        {
            get => 
                this.autoScrollLayerDataGrid;
            set => 
                this.autoScrollLayerDataGrid = value;
        }

        public DefaultOpenModeEnum DatasourcesDefaultOpenMode
        {
            get => 
                this.datasourcesDefaultOpenMode;
            set => 
                this.datasourcesDefaultOpenMode = value;
        }

        public string DefaultDatagridExportPath
        {
            get => 
                this.defaultDatagridExportPath;
            set => 
                this.defaultDatagridExportPath = value;
        }

        public string DefaultMapPath
        {
            get => 
                this.defaultMapPath;
            set => 
                this.defaultMapPath = value;
        }

        public string DefaultSymbolPath
        {
            get => 
                this.defaultSymbolPath;
            set => 
                this.defaultSymbolPath = value;
        }

        public GridToMapSelectionBehaviourEnum GridToMapSelectionBehaviour
        {
            get => 
                this.gridToMapSelectionBehaviour;
            set => 
                this.gridToMapSelectionBehaviour = value;
        }

        public int ImagerySelectHeight
        {
            get => 
                this.imagerySelectHeight;
            set => 
                this.imagerySelectHeight = value;
        }

        public int ImagerySelectWidth
        {
            get => 
                this.imagerySelectWidth;
            set => 
                this.imagerySelectWidth = value;
        }

        public MapControlSelectionMethods MapAreaSelectionMethod
        {
            get => 
                this.mapAreaSelectionMethod;
            set => 
                this.mapAreaSelectionMethod = value;
        }

        public int MapBackgroundColor
        {
            get => 
                this.mapBackgroundColor;
            set => 
                this.mapBackgroundColor = value;
        }

        public int MapFeatureBackgroundColor
        {
            get => 
                this.mapFeatureBackgroundColor;
            set => 
                this.mapFeatureBackgroundColor = value;
        }

        public int MapFeatureLineColor
        {
            get => 
                this.mapFeatureLineColor;
            set => 
                this.mapFeatureLineColor = value;
        }

        public Guid MapFeatureSymbolId
        {
            get => 
                this.mapFeatureSymbolId;
            set => 
                this.mapFeatureSymbolId = value;
        }

        public SelectionLayerScopeEnum MapSelectionLayerScope
        {
            get => 
                this.mapSelectionLayerScope;
            set => 
                this.mapSelectionLayerScope = value;
        }

        public SmoothingMode MapSmoothingMode
        {
            get => 
                this.mapSmoothingMode;
            set => 
                this.mapSmoothingMode = value;
        }

        /// <summary>
        /// XmlIgnore plus a setter with no getter keeps this out of the XML. Its value is read only
        /// inside SaveProperties.
        /// </summary>
        [XmlIgnore]
        internal Point RestoreBoundsLocation
        {
            set => 
                this.restoreBoundsLocation = value;
        }

        [XmlIgnore]
        internal Size RestoreBoundsSize
        {
            set => 
                this.restoreBoundsSize = value;
        }

        public bool RibbonVisible
        {
            get => 
                this.ribbonVisible;
            set => 
                this.ribbonVisible = value;
        }

        public Point WindowLocation
        {
            get => 
                this.windowLocation;
            set => 
                this.windowLocation = value;
        }

        public bool WindowMaximized
        {
            get => 
                this.windowMaximized;
            set => 
                this.windowMaximized = value;
        }

        public Size WindowSize
        {
            get => 
                this.windowSize;
            set => 
                this.windowSize = value;
        }

        /// <summary>
        /// Copies each serialized setting from the freshly deserialized instance. The restore
        /// bounds are not copied, because they were never serialized, so they keep whatever was
        /// last assigned here. Every assignment is a plain store, so the order of these lines does
        /// not matter.
        /// </summary>
        protected override void LoadProperties(UserSettingsSerializable deserializedObject)
        {
            this.DefaultDatagridExportPath = deserializedObject.defaultDatagridExportPath;
            this.DefaultMapPath = deserializedObject.DefaultMapPath;
            this.DefaultSymbolPath = deserializedObject.DefaultSymbolPath;
            this.WindowLocation = deserializedObject.WindowLocation;
            this.WindowMaximized = deserializedObject.WindowMaximized;
            this.WindowSize = deserializedObject.WindowSize;
            this.MapBackgroundColor = deserializedObject.MapBackgroundColor;
            this.MapFeatureBackgroundColor = deserializedObject.MapFeatureBackgroundColor;
            this.MapFeatureLineColor = deserializedObject.MapFeatureLineColor;
            this.MapFeatureSymbolId = deserializedObject.MapFeatureSymbolId;
            this.MapSmoothingMode = deserializedObject.MapSmoothingMode;
            this.MapAreaSelectionMethod = deserializedObject.MapAreaSelectionMethod;
            this.mapSelectionLayerScope = deserializedObject.MapSelectionLayerScope;
            this.AutoScrollLayerDataGrid = deserializedObject.AutoScrollLayerDataGrid;
            this.GridToMapSelectionBehaviour = deserializedObject.GridToMapSelectionBehaviour;
            this.ImagerySelectHeight = deserializedObject.ImagerySelectHeight;
            this.ImagerySelectWidth = deserializedObject.ImagerySelectWidth;
            this.DatasourcesDefaultOpenMode = deserializedObject.DatasourcesDefaultOpenMode;
            this.RibbonVisible = deserializedObject.RibbonVisible;
            // The proxy settings live in the base. They are copied here explicitly before the
            // base's own LoadProperties runs.
            base.ProxyHost = deserializedObject.ProxyHost;
            base.ProxyPort = deserializedObject.ProxyPort;
            base.ProxyUser = deserializedObject.ProxyUser;
            base.ProxyPassword = deserializedObject.ProxyPassword;
            base.LoadProperties(deserializedObject);
        }

        /// <summary>
        /// When the window is maximized, the normal-state bounds are saved in place of the current
        /// ones. For example, with restore bounds (100, 50) and 1024 by 768, the saved
        /// WindowLocation is (100, 50) and the saved WindowSize is 1024 by 768, while
        /// WindowMaximized stays true. If the restore bounds were never assigned, the result is (0,
        /// 0) and 0 by 0.
        /// </summary>
        protected override void SaveProperties()
        {
            if (this.WindowMaximized)
            {
                // This overwrites the live WindowLocation and WindowSize on this instance, not
                // only the saved copy. Callers that read these properties after saving see the
                // restore bounds.
                this.WindowLocation = this.restoreBoundsLocation;
                this.WindowSize = this.restoreBoundsSize;
            }
            // The base is called only after the swap, so that the saved window values are already
            // the restore bounds.
            base.SaveProperties();
        }
    }
}
