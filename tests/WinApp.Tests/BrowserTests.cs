/*
 * Drives the data sources browser, and the dialogs and task manager built on it, through their
 * Windows Forms controls, on shapefiles that each test writes under the base class's root folder.
 * The constructor writes points.shp with two point features and a Shortcut named data that points
 * at that folder, and every test reaches it through ExpandShortcut. Menus are driven through
 * ClickMenuItem, and dialogs by handlers that find their controls by type or by the names the
 * forms give them, such as the grid returned by FindGrid. Application.DoEvents after Show lets the
 * forms process their pending messages before a test reads their trees, menus and buttons.
 */
using System;
using System.IO;
using System.Linq;
using System.Windows.Forms;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Xunit;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.SpatialManager.DataSources.UI.Controls;
using Zalnonor.SpatialManager.Tasks;
using Zalnonor.SpatialManager.Tasks.UI.Controls;
using Zalnonor.SpatialManager.WinApp.Base;
using Zalnonor.SpatialManager.WinApp.Properties;
using EsriShapefile = NetTopologySuite.IO.Esri.Shapefile;
using ConnectionMode = Zalnonor.DotNetMap.Data.Providers.ConnectionMode;
using Shortcut = Zalnonor.SpatialManager.DataSources.Shortcut;
using Task = Zalnonor.SpatialManager.Tasks.Task;

/// <summary>
/// The data sources browser, alone and in the main window, the feature class selection, the
/// connection editor and the task manager, on a folder holding shapefiles written by the test.
/// </summary>
public class BrowserTests : UserFolderTest
{
    /// <summary>
    /// The data folder under the base class's root; the constructor creates it before writing
    /// points.shp into it.
    /// </summary>
    private readonly string folder;
    private readonly Shortcut shortcut;
    private readonly ShortcutCollection shortcuts = new ShortcutCollection();

    public BrowserTests() : base(EditionEnum.Pro)
    {
        this.folder = Path.Combine(this.root, "data");
        Directory.CreateDirectory(this.folder);
        // Two point features, NAME a at (1, 2) and b at (3, 4), make points.shp, the one feature
        // class the tests expect under the shortcut, which is why they use Nodes[0] and
        // Assert.Single.
        EsriShapefile.WriteAllFeatures(new[]
        {
            new Feature(new Point(1, 2), new AttributesTable { { "NAME", "a" } }),
            new Feature(new Point(3, 4), new AttributesTable { { "NAME", "b" } }),
        }, Path.Combine(this.folder, "points.shp"));
        // The tests compare node Text, Owner and the selection info's shortcut Id against this one
        // instance.
        this.shortcut = new Shortcut("data", this.folder);
        this.shortcuts.Add(this.shortcut);
    }

    /// <summary>The shortcut's node, expanded: its folder's files.</summary>
    private static TreeNode ExpandShortcut(DataSourcesBrowser browser)
    {
        // Shortcut nodes sit one level below the tree's root nodes; Single throws when there is
        // none or more than one, so every caller also checks that the browser shows exactly one
        // shortcut.
        TreeNode shortcutNode = browser.TreeView.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).OfType<ShortCutNode>().Single();
        shortcutNode.Expand();
        return shortcutNode;
    }

    [Fact]
    public void ShortcutListsItsFolderShapefileWhoseDefaultActionAsksToOpenIt()
    {
        using (Form form = new Form())
        {
            DataSourcesBrowser browser = new DataSourcesBrowser { Dock = DockStyle.Fill, ProviderManager = new Manager(), ShortCuts = this.shortcuts };
            form.Controls.Add(browser);
            form.Show();
            // Pumping messages after Show lets the form finish its pending work before the tree is
            // read.
            Application.DoEvents();
            TreeNode shortcutNode = ExpandShortcut(browser);
            Assert.Equal("data", shortcutNode.Text);
            FeatureClassFileNode file = Assert.IsType<FeatureClassFileNode>(Assert.Single(shortcutNode.Nodes.Cast<TreeNode>()));
            Assert.Equal("points.shp", file.Text);
            Assert.Same(this.shortcut, file.Owner);

            NodeEventArgs asked = null;
            ((Browser)browser).NodeDefaultActionRequested += (sender, e) => asked = e;
            // The shortcut node raises no request, as the Null check shows, while the file node
            // raises one whose FeatureClass is the node itself and whose FileConnection names the
            // shapefile path.
            browser.DoDefaultAction(shortcutNode);
            Assert.Null(asked);
            browser.DoDefaultAction(file);
            Assert.Same(file, asked.FeatureClass);
            Assert.Equal(Path.Combine(this.folder, "points.shp"), ((FileConnection)asked.FeatureClass.Connection).ConnectionFileName);
        }
    }

    [Fact]
    public void ShortcutIsDeletedFromTheContextMenuOnlyWhenTheRequestIsNotCancelled()
    {
        using (Form form = new Form())
        {
            DataSourcesBrowser browser = new DataSourcesBrowser { Dock = DockStyle.Fill, CanHasContextMenu = true, ProviderManager = new Manager(), ShortCuts = this.shortcuts };
            form.Controls.Add(browser);
            form.Show();
            Application.DoEvents();
            // The NodeDeleteRequested handler reads cancel each time it runs, so the same handler
            // first refuses the deletion and then allows it.
            bool cancel = true;
            int deleted = 0;
            browser.NodeDeleteRequested += (sender, e) => e.Cancel = cancel;
            browser.NodeDeleted += (sender, e) => deleted++;
            // The lambda looks the shortcut node up again on every call; the second lookup only
            // succeeds because the first, cancelled delete left exactly one shortcut in place.
            Action delete = () => ClickMenuItem(browser, ExpandShortcut(browser), Resources.strDelete);
            delete();
            Assert.Equal(0, deleted);
            Assert.Single(this.shortcuts);

            cancel = false;
            delete();
            Assert.Equal(1, deleted);
            // After the allowed delete, the shortcut is gone both from the collection passed as
            // ShortCuts and from the tree.
            Assert.Empty(this.shortcuts);
            Assert.Empty(browser.TreeView.Nodes.Cast<TreeNode>().SelectMany(n => n.Nodes.Cast<TreeNode>()).OfType<ShortCutNode>());
        }
    }

    /// <summary>The item of the node's context menu is clicked.</summary>
    private static void ClickMenuItem(DataSourcesBrowser browser, TreeNode node, string item)
    {
        browser.TreeView.SelectedNode = node;
        browser.TreeView.ContextMenuStrip.Show(browser, System.Drawing.Point.Empty);
        Application.DoEvents();
        // Single throws when no item, or more than one, carries the text, so a missing menu entry
        // fails the test here.
        browser.TreeView.ContextMenuStrip.Items.Cast<ToolStripItem>().Single(i => i.Text == item).PerformClick();
        browser.TreeView.ContextMenuStrip.Close();
    }

    [Fact]
    public void MainWindowBrowserOpensTheShortcutShapefileAndCreatesAndEditsAUserDataSourceSavedInItsFile()
    {
        // CreateAppControl comes from the base class; the shortcut goes into the app's own
        // collection so that the main window's browser lists it.
        AppControl appControl = CreateAppControl();
        appControl.ShortCuts.Add(this.shortcut);
        using (MainForm form = new MainForm(new string[0], appControl))
        {
            form.Show();
            Application.DoEvents();
            DataSourcesBrowser browser = ToolJobsTests.Descendants(form).OfType<DataSourcesBrowser>().Single();
            browser.DoDefaultAction(ExpandShortcut(browser).Nodes[0]);
            // The default action on points.shp leaves one feature layer in the selected map tab,
            // named points without the extension.
            Assert.Equal("points", Assert.Single(form.MapView.SelectedMapTab.GetFeatureLayersByPriority()).Name);

            // The menu of the user data sources makes one of the shapefile picked under the shortcut.
            ToolJobsTests.Run(form, () => ClickMenuItem(browser, browser.TreeView.Nodes[0], Resources.strUserDataSource), dialog =>
            {
                // The dialog holds a second browser over the same shortcut; picking its shapefile
                // and accepting creates the user data source.
                DataSourcesBrowser picker = dialog.Controls.OfType<DataSourcesBrowser>().Single();
                picker.TreeView.SelectedNode = ExpandShortcut(picker).Nodes[0];
                ((Button)dialog.AcceptButton).PerformClick();
            });
            // The saved file is read into a fresh collection, so the assertions check what was
            // written to the user folder.
            UserDataSourceCollection saved = new UserDataSourceCollection();
            saved.LoadFromFile(appControl.UserSettings.UserFolder, Constants.DataSourcesXmlFile);
            Assert.Equal("points", Assert.Single(saved).Name);
            // The expected string comes from a new Manager in ReadWrite mode on the same path, so
            // both sides go through the same connection format.
            Assert.Equal(new Manager().CreateConnection(Path.Combine(this.folder, "points.shp"), ConnectionMode.ReadWrite).ConnectionString, saved[0].ConnectionString);

            // Its Modify item: a missing file is refused, another shapefile is taken and saved.
            string roads = Path.Combine(this.folder, "roads.shp");
            // roads.shp is written before the edit because the second OK needs it to exist;
            // gone.shp is never written.
            EsriShapefile.WriteAllFeatures(new[] { new Feature(new Point(5, 6), new AttributesTable { { "NAME", "c" } }) }, roads);
            int refusals = 0;
            ToolJobsTests.Run(form, () => ClickMenuItem(browser, browser.TreeView.Nodes[0].Nodes[0], Resources.strModify), dialog =>
            {
                // The File row is found by its first cell, and its second cell holds the path that
                // OK checks.
                DataGridViewCell file = FindGrid(dialog).Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "File").Cells[1];
                // gmr is the name the dialog gives the button the test clicks to confirm, used as
                // it stands.
                Button ok = dialog.Controls.OfType<Button>().Single(b => b.Name == "gmr");
                file.Value = Path.Combine(this.folder, "gone.shp");
                // OK with gone.shp is refused; the handler below counts the refusal and closes its
                // form so the script can go on.
                ok.PerformClick();
                file.Value = roads;
                ok.PerformClick();
            }, box =>
            {
                refusals++;
                box.Close();
            });
            // Exactly one refusal, so the click with roads.shp was accepted.
            Assert.Equal(1, refusals);
            Assert.Equal(roads, ((FileConnection)Assert.Single(appControl.DataSources).Connection).ConnectionFileName);
            // Loading the same collection again after the edit must still give a single source,
            // now with the roads connection string.
            saved.LoadFromFile(appControl.UserSettings.UserFolder, Constants.DataSourcesXmlFile);
            Assert.Equal(new Manager().CreateConnection(roads, ConnectionMode.ReadWrite).ConnectionString, Assert.Single(saved).ConnectionString);
        }
    }

    [Fact]
    public void SelectionFormReturnsTheSourceOfTheChosenShapefileUnderItsShortcut()
    {
        using (DataSourceSelectionForm form = new DataSourceSelectionForm(new Manager(), new UserDataSourceCollection(), this.shortcuts, string.Empty))
        {
            form.Show();
            Application.DoEvents();
            DataSourcesBrowser browser = form.Controls.OfType<DataSourcesBrowser>().Single();
            Button ok = (Button)form.AcceptButton;
            TreeNode shortcutNode = ExpandShortcut(browser);
            browser.TreeView.SelectedNode = shortcutNode;
            // OK stays disabled while the shortcut node is selected and is enabled once the file
            // node is.
            Assert.False(ok.Enabled);
            browser.TreeView.SelectedNode = shortcutNode.Nodes[0];
            Assert.True(ok.Enabled);
            ok.PerformClick();
            Assert.Equal(DialogResult.OK, form.DialogResult);

            // The info records the shortcut by Id together with the folder and file name, and
            // gives points, the file name without .shp, as both the schema and the feature class
            // name.
            LayerSourceInfo info = form.BuildSelectionInfo();
            Assert.Equal(ConnectionReferenceTypes.Shortcut, info.GetReferenceType());
            Assert.Equal(this.shortcut.Id, info.GetShortcutId());
            Assert.Equal(this.folder, info.GetDirectoryPath());
            Assert.Equal("points.shp", info.GetFileName());
            Assert.Equal("points", info.GetSchemaName());
            Assert.Equal("points", info.GetFeatureClassName());
        }
    }

    [Fact]
    public void ConnectionEditorKeepsTheDialogOpenUntilTheEditedFileHoldsTheFeatureClass()
    {
        // Every file written so far moves into the subfolder; GetFiles lists files only, so the
        // moved folder itself stays in place and the connection below names a file that no longer
        // exists.
        string moved = Path.Combine(this.folder, "moved");
        Directory.CreateDirectory(moved);
        foreach (string file in Directory.GetFiles(this.folder))
        {
            File.Move(file, Path.Combine(moved, Path.GetFileName(file)));
        }
        Connection connection = new Manager().CreateConnection(Path.Combine(this.folder, "points.shp"), ConnectionMode.ReadWrite);
        using (ConnectionEditDialog dialog = new ConnectionEditDialog(connection, "points", "points"))
        using (Timer answer = new Timer { Interval = 50 })
        {
            int refusals = 0;
            // The timer ticks while OK is held up by a modal refusal, and it counts and closes
            // each visible modal form; the edit dialog is opened with Show, so it is not modal and
            // the timer leaves it open.
            answer.Tick += (sender, e) =>
            {
                // ToArray takes a copy first, because closing a form removes it from OpenForms
                // while that collection is being enumerated.
                foreach (Form box in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible).ToArray())
                {
                    refusals++;
                    box.Close();
                }
            };
            answer.Start();
            dialog.Show();
            Application.DoEvents();
            Button ok = dialog.Controls.OfType<Button>().Single(b => b.Name == "gmr");
            DataGridView grid = FindGrid(dialog);
            // OK with the missing file gives one refusal and keeps the dialog visible.
            ok.PerformClick();
            Assert.Equal(1, refusals);
            Assert.True(dialog.Visible);

            // With the moved path, OK gives no further refusal, hides the dialog and reports the
            // connection as changed.
            grid.Rows.Cast<DataGridViewRow>().Single(r => (string)r.Cells[0].Value == "File").Cells[1].Value = Path.Combine(moved, "points.shp");
            ok.PerformClick();
            Assert.Equal(1, refusals);
            Assert.False(dialog.Visible);
            Assert.True(dialog.HasConnectionChanged());
        }
        // Cancel leaves the connection as it was.
        using (ConnectionEditDialog dialog = new ConnectionEditDialog(connection, "points", "points"))
        {
            dialog.Show();
            Application.DoEvents();
            // gmq is the dialog's other named button; after clicking it, a dialog opened on the
            // same connection reports no change.
            dialog.Controls.OfType<Button>().Single(b => b.Name == "gmq").PerformClick();
            Assert.False(dialog.HasConnectionChanged());
        }
    }

    private static DataGridView FindGrid(Control control)
    {
        // Searches depth first: a grid directly inside the control wins, otherwise the first child
        // in Controls order whose subtree holds one; the result is null when there is none.
        return control.Controls.OfType<DataGridView>().FirstOrDefault() ?? control.Controls.Cast<Control>().Select(FindGrid).FirstOrDefault(g => g != null);
    }

    [Fact]
    public void TaskManagerRunsTheChosenTaskAndReportsItsEnd()
    {
        string target = Path.Combine(this.folder, "copy.shp");
        // copy.shp starts with one feature, NAME c at (5, 6).
        EsriShapefile.WriteAllFeatures(new[] { new Feature(new Point(5, 6), new AttributesTable { { "NAME", "c" } }) }, target);
        TaskCollection tasks = new TaskCollection();
        // This task sets only the Shortcut reference type on its source, and the test expects it
        // to end with the cannot-connect message.
        Task missing = new Task { Name = "missing" };
        missing.Source.ReferenceType = ConnectionReferenceTypes.Shortcut;
        tasks.Add(missing);
        Task copy = new Task { Name = "copy" };
        copy.Source.ReferenceType = ConnectionReferenceTypes.FilePath;
        copy.Source.ConnectionString = Path.Combine(this.folder, "points.shp");
        copy.Target.ReferenceType = ConnectionReferenceTypes.FilePath;
        copy.Target.ConnectionString = target;
        tasks.Add(copy);

        using (Form form = new Form())
        {
            TaskManager manager = new TaskManager { Dock = DockStyle.Fill, ProviderManager = new Manager(), Tasks = tasks };
            form.Controls.Add(manager);
            form.Show();
            Application.DoEvents();
            ListBox list = manager.Controls.OfType<ListBox>().Single();
            // The list selects the task, and the first item of the manager's toolbar starts it.
            ToolStripItem run = manager.Controls.OfType<ToolStrip>().Single().Items[0];
            TaskStepEventArgs ended = null;
            // The handler keeps the last arguments, and they are read right after PerformClick, so
            // each run must have ended before the click returns.
            manager.TaskEnded += (sender, e) => ended = e;

            list.SelectedItem = missing;
            run.PerformClick();
            Assert.Equal("missing", ended.StepName);
            Assert.Equal(Resources.strCantConnectToTheDatasource, ended.Message);

            list.SelectedItem = copy;
            run.PerformClick();
            Assert.Equal("copy", ended.StepName);
            // points.shp holds two features, matching the reported "2"; those two added to the one
            // feature already in copy.shp give the 3 that are read back.
            Assert.Equal("2", ended.Message);
            Assert.Equal(3, EsriShapefile.ReadAllFeatures(target).Length);
        }
    }
}
