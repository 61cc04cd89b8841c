namespace Zalnonor.SpatialManager.DataSources.UI.Controls
{
    using System;
    using System.Windows.Forms;

    /// <summary>
    /// A tree of sources whose nodes are filled when first expanded; a double click or the Enter
    /// key on a node asks for its default action.
    /// </summary>
    public class Browser : UserControl
    {
        private readonly TreeView treeView;

        public Browser()
        {
            this.treeView = new TreeView();
            this.treeView.Dock = DockStyle.Fill;
            this.treeView.HideSelection = false;
            this.treeView.BeforeExpand += this.OnBeforeExpand;
            this.treeView.NodeMouseDoubleClick += (sender, e) => this.DoDefaultAction(e.Node);
            this.treeView.KeyDown += this.OnTreeKeyDown;
            this.Controls.Add(this.treeView);
        }

        public event EventHandler<NodeEventArgs> NodeDefaultActionRequested;

        public TreeView TreeView
        {
            get { return this.treeView; }
        }

        /// <summary>
        /// Asks for the default action of a node: opening the feature class it stands for. Other
        /// nodes have none.
        /// </summary>
        internal void DoDefaultAction(TreeNode node)
        {
            NodeEventArgs args = new NodeEventArgs(node);
            if (args.FeatureClass != null)
            {
                this.NodeDefaultActionRequested?.Invoke(this, args);
            }
        }

        private void OnTreeKeyDown(object sender, KeyEventArgs e)
        {
            if (e.KeyCode == Keys.Enter && this.treeView.SelectedNode != null)
            {
                this.DoDefaultAction(this.treeView.SelectedNode);
            }
        }

        private void OnBeforeExpand(object sender, TreeViewCancelEventArgs e)
        {
            BrowserNode node = e.Node as BrowserNode;
            if (node != null && !node.IsFilled)
            {
                this.Cursor = Cursors.WaitCursor;
                try
                {
                    node.Fill();
                }
                finally
                {
                    this.Cursor = Cursors.Default;
                }
            }
        }
    }

    /// <summary>
    /// A node of the browser and the event raised for it; listeners of a request may cancel it.
    /// </summary>
    public class NodeEventArgs : System.ComponentModel.CancelEventArgs
    {
        public NodeEventArgs(TreeNode node)
        {
            this.Node = node;
        }

        public TreeNode Node { get; private set; }

        /// <summary>The feature class the node stands for, or null.</summary>
        public IFeatureClassNode FeatureClass
        {
            get
            {
                UserDataSourceNode dataSource = this.Node as UserDataSourceNode;
                return dataSource != null ? dataSource.AsFeatureClassNode() : this.Node as IFeatureClassNode;
            }
        }
    }

    /// <summary>How the browser loads the content of its nodes: when they are first expanded.</summary>
    public enum LoadModeEnum
    {
        Normal
    }

    /// <summary>Which sources the browser leaves out by the access their providers give: none.</summary>
    public enum SourcesCapabilitiesAccess
    {
        Nothing
    }
}
