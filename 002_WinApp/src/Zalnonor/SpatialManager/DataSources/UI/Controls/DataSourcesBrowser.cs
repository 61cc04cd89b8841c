/*
 * A tree view of data sources. Its roots are rebuilt from scratch whenever the provider manager,
 * either collection or the drive option is set, and whenever a watched collection reports an add,
 * remove or replace. The context menu is rebuilt on each opening from the selected node's kind.
 * Each entry either raises an event for the program to act on or changes the collections here.
 * Edit and delete first raise a request event whose Cancel flag lets the program stop them.
 * Renames go through the tree's in-place label editing and are passed on to the collection's
 * rename notification.
 */
namespace Zalnonor.SpatialManager.DataSources.UI.Controls
{
    using System;
    using System.IO;
    using System.Windows.Forms;
    using Zalnonor.Common.Objects;
    using Zalnonor.DotNetMap.Data.Providers;
    using Shortcut = Zalnonor.SpatialManager.DataSources.Shortcut;
    using Zalnonor.SpatialManager.Common;
    using Zalnonor.SpatialManager.WinApp.Properties;

    /// <summary>
    /// The browser of the user data sources, the shortcuts to folders and the computer's drives.
    /// Its context menu asks the program to open, export, import, edit or delete what a node
    /// stands for; renames and deletions of data sources and shortcuts are made here.
    /// </summary>
    public class DataSourcesBrowser : Browser
    {
        /// <summary>
        /// This one menu is refilled on every opening. It is attached to the tree only while
        /// CanHasContextMenu is true.
        /// </summary>
        private readonly ContextMenuStrip menu = new ContextMenuStrip();
        private Manager providerManager;
        private UserDataSourceCollection userDataSources;
        private ShortcutCollection shortCuts;
        private bool showMyComputer;
        private bool canHasContextMenu;

        public DataSourcesBrowser()
        {
            // Label editing is turned on for the whole tree, but OnBeforeLabelEdit cancels it for
            // every node that is not a data source or a shortcut.
            this.TreeView.LabelEdit = true;
            this.TreeView.BeforeLabelEdit += this.OnBeforeLabelEdit;
            this.TreeView.AfterLabelEdit += this.OnAfterLabelEdit;
            // The press comes before the context menu opens (under Mono NodeMouseClick comes after it).
            this.TreeView.MouseDown += (sender, e) => this.TreeView.SelectedNode = this.TreeView.GetNodeAt(e.Location) ?? this.TreeView.SelectedNode;
            this.menu.Opening += this.OnMenuOpening;
        }

        public event EventHandler<NodeEventArgs> NodeExportRequested;

        public event EventHandler<NodeEventArgs> NodeImportRequested;

        public event EventHandler<NodeEventArgs> NodeDeleted;

        public event EventHandler<NodeEventArgs> NodeEdited;

        public event EventHandler<NodeEventArgs> NodeRenamed;

        public event EventHandler<NodeEventArgs> OpenFeatureClassNodeRequested;

        public event EventHandler<NodeEventArgs> NodeEditRequested;

        public event EventHandler<NodeEventArgs> NodeDeleteRequested;

        public event EventHandler UserDataSourceCreationRequest;

        public Manager ProviderManager
        {
            get { return this.providerManager; }
            set
            {
                this.providerManager = value;
                // Every setter below rebuilds the tree, so setting several properties in a row
                // rebuilds it once per setter.
                this.RefreshNodes();
            }
        }

        public UserDataSourceCollection UserDataSources
        {
            get { return this.userDataSources; }
            set
            {
                // The old collection is unhooked before it is replaced, so its later changes stop
                // rebuilding this tree. Watch ignores null on either side.
                this.Watch(this.userDataSources, false);
                this.userDataSources = value;
                this.Watch(this.userDataSources, true);
                this.RefreshNodes();
            }
        }

        public ShortcutCollection ShortCuts
        {
            get { return this.shortCuts; }
            set
            {
                this.Watch(this.shortCuts, false);
                this.shortCuts = value;
                this.Watch(this.shortCuts, true);
                this.RefreshNodes();
            }
        }

        public bool ShowMyComputer
        {
            get { return this.showMyComputer; }
            set
            {
                this.showMyComputer = value;
                this.RefreshNodes();
            }
        }

        public bool CanHasContextMenu
        {
            get { return this.canHasContextMenu; }
            set
            {
                this.canHasContextMenu = value;
                // Clearing the tree's ContextMenuStrip is enough to disable the menu.
                // OnMenuOpening still exists but is never reached.
                this.TreeView.ContextMenuStrip = value ? this.menu : null;
            }
        }

        /// <summary>Whether the context menu offers to export and import.</summary>
        public bool ShowDirectImportExportActions { get; set; }

        public DefaultOpenModeEnum DefaultOpenMode { get; set; }

        public bool FeatureViewerOpened { get; set; }

        public LoadModeEnum LoadMode { get; set; }

        public SourcesCapabilitiesAccess SourcesToShowByAccess { get; set; }

        /// <summary>
        /// Makes the roots again: the user data sources, the shortcuts and, when shown, the drives
        /// of the computer. Nothing is listed without a provider manager.
        /// </summary>
        private void RefreshNodes()
        {
            // BeginUpdate and EndUpdate stop a redraw for each added node. Clearing drops every
            // node, so the selection and any expansion below the roots are lost on each refresh.
            this.TreeView.BeginUpdate();
            this.TreeView.Nodes.Clear();
            // Without a provider manager the tree stays empty, even when collections are set.
            if (this.providerManager != null)
            {
                if (this.userDataSources != null)
                {
                    // The user data source root is added first, so whenever that collection is set
                    // it is the root at index 0. OnMenuOpening relies on this to place the create
                    // entry.
                    TreeNode root = this.TreeView.Nodes.Add(Resources.strUserDataSource);
                    foreach (UserDataSource dataSource in this.userDataSources)
                    {
                        root.Nodes.Add(new UserDataSourceNode(dataSource, this.providerManager));
                    }
                    root.Expand();
                }
                if (this.shortCuts != null)
                {
                    TreeNode root = this.TreeView.Nodes.Add(Resources.strShorcut);
                    foreach (Shortcut shortcut in this.shortCuts)
                    {
                        root.Nodes.Add(new ShortCutNode(shortcut, this.providerManager));
                    }
                    root.Expand();
                }
                if (this.showMyComputer)
                {
                    // Unlike the other two roots, the computer root is left collapsed. Each
                    // logical drive string, such as C:\, becomes a FolderNode and is passed as
                    // both its first and second argument.
                    TreeNode root = this.TreeView.Nodes.Add(Environment.MachineName);
                    foreach (string drive in Directory.GetLogicalDrives())
                    {
                        root.Nodes.Add(new FolderNode(drive, drive, this.providerManager, null));
                    }
                }
            }
            this.TreeView.EndUpdate();
        }

        /// <summary>
        /// Only add, remove and replace are watched here. A plain edit does not rebuild the tree
        /// through this path, so EditNode refreshes it itself.
        /// </summary>
        private void Watch<T>(ElementCollection<T> collection, bool watch)
        {
            if (collection == null)
            {
                return;
            }
            if (watch)
            {
                collection.ItemAdded += this.OnCollectionChanged;
                collection.ItemRemoved += this.OnCollectionChanged;
                collection.ItemReplaced += this.OnCollectionChanged;
            }
            else
            {
                collection.ItemAdded -= this.OnCollectionChanged;
                collection.ItemRemoved -= this.OnCollectionChanged;
                collection.ItemReplaced -= this.OnCollectionChanged;
            }
        }

        private void OnCollectionChanged(object sender, EventArgs e)
        {
            this.RefreshNodes();
        }

        private void OnMenuOpening(object sender, System.ComponentModel.CancelEventArgs e)
        {
            // The MouseDown handler made the node under the pointer the selected one. So this is
            // the right-clicked node, or the earlier selection when the click landed on empty
            // space.
            TreeNode node = this.TreeView.SelectedNode;
            this.menu.Items.Clear();
            if (node == null)
            {
                // Without a node the opening is cancelled, so no empty menu appears.
                e.Cancel = true;
                return;
            }
            NodeEventArgs args = new NodeEventArgs(node);
            if (args.FeatureClass != null)
            {
                // Each handler captures node, not the selection at click time, so it acts on the
                // node the menu was opened for even if the selection has changed since.
                this.menu.Items.Add(Resources.strLoad, Resources.OpenSmall, (s, a) => this.OpenFeatureClassNodeRequested?.Invoke(this, new NodeEventArgs(node)));
                if (this.ShowDirectImportExportActions)
                {
                    this.menu.Items.Add(Resources.strExportLayerWizardTitle, Resources.Export, (s, a) => this.NodeExportRequested?.Invoke(this, new NodeEventArgs(node)));
                }
            }
            // Import is offered only on containers: folders, user data sources, and file nodes
            // that are not themselves a feature class.
            if (this.ShowDirectImportExportActions && (node is FolderNode || node is UserDataSourceNode || (node is FileNode && args.FeatureClass == null)))
            {
                this.menu.Items.Add(Resources.strImportFeaturesWizardTitle, null, (s, a) => this.NodeImportRequested?.Invoke(this, new NodeEventArgs(node)));
            }
            if (node is UserDataSourceNode || node is ShortCutNode)
            {
                this.menu.Items.Add(Resources.strModify, Resources.Properties, (s, a) => this.EditNode(node));
                // Rename only starts in-place editing. The actual change arrives later through
                // OnAfterLabelEdit.
                this.menu.Items.Add(Resources.strRename, Resources.Rename, (s, a) => node.BeginEdit());
                this.menu.Items.Add(Resources.strDelete, Resources.Remove, (s, a) => this.DeleteNode(node));
            }
            // Parent null with Index 0 means the first root, which is the user data source root
            // whenever that collection is set.
            if (this.userDataSources != null && node.Parent == null && node.Index == 0)
            {
                this.menu.Items.Add(Resources.strUserDataSource, Resources.Datasource, (s, a) => this.UserDataSourceCreationRequest?.Invoke(this, EventArgs.Empty));
            }
            // If no rule above added an entry, the menu is cancelled rather than shown empty.
            e.Cancel = this.menu.Items.Count == 0;
        }

        /// <summary>The program edits the data source or shortcut; its collection then reports the change.</summary>
        private void EditNode(TreeNode node)
        {
            NodeEventArgs args = new NodeEventArgs(node);
            this.NodeEditRequested?.Invoke(this, args);
            // The request handler does the editing itself. Setting Cancel skips the collection
            // notice, the refresh and NodeEdited.
            if (args.Cancel)
            {
                return;
            }
            UserDataSourceNode dataSource = node as UserDataSourceNode;
            ShortCutNode shortcut = node as ShortCutNode;
            if (dataSource != null)
            {
                this.userDataSources.OnItemEdited(dataSource.DataSource);
            }
            else if (shortcut != null)
            {
                this.shortCuts.OnItemEdited(shortcut.Shortcut);
            }
            // The refresh replaces every node, so the args passed to NodeEdited refer to a node
            // that is no longer in the tree.
            this.RefreshNodes();
            this.NodeEdited?.Invoke(this, args);
        }

        /// <summary>Removes the data source or shortcut, unless the program cancels it.</summary>
        private void DeleteNode(TreeNode node)
        {
            NodeEventArgs args = new NodeEventArgs(node);
            this.NodeDeleteRequested?.Invoke(this, args);
            if (args.Cancel)
            {
                return;
            }
            UserDataSourceNode dataSource = node as UserDataSourceNode;
            ShortCutNode shortcut = node as ShortCutNode;
            if (dataSource != null)
            {
                // Unlike EditNode, nothing is refreshed here. The tree changes only if the
                // collection raises one of the watched events.
                this.userDataSources.Remove(dataSource.DataSource);
            }
            else if (shortcut != null)
            {
                this.shortCuts.Remove(shortcut.Shortcut);
            }
            this.NodeDeleted?.Invoke(this, args);
        }

        private void OnBeforeLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // Only data source and shortcut nodes can be renamed. Roots, folders and files keep
            // their text.
            e.CancelEdit = !(e.Node is UserDataSourceNode || e.Node is ShortCutNode);
        }

        private void OnAfterLabelEdit(object sender, NodeLabelEditEventArgs e)
        {
            // A null label (editing was cancelled) or an unchanged one cancels the edit, so the
            // collection gets no rename notice.
            if (string.IsNullOrEmpty(e.Label) || e.Label == e.Node.Text)
            {
                e.CancelEdit = true;
                return;
            }
            UserDataSourceNode dataSource = e.Node as UserDataSourceNode;
            ShortCutNode shortcut = e.Node as ShortCutNode;
            if (dataSource != null)
            {
                // The item's Name is set before the notice. During AfterLabelEdit, e.Node.Text
                // still holds the old text, which is why it is passed as the old name.
                dataSource.DataSource.Name = e.Label;
                this.userDataSources.OnItemRenamed(this.userDataSources.IndexOf(dataSource.DataSource), e.Node.Text, e.Label);
            }
            else if (shortcut != null)
            {
                shortcut.Shortcut.Name = e.Label;
                this.shortCuts.OnItemRenamed(this.shortCuts.IndexOf(shortcut.Shortcut), e.Node.Text, e.Label);
            }
            this.NodeRenamed?.Invoke(this, new NodeEventArgs(e.Node));
        }
    }
}
