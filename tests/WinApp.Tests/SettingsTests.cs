/*
 * Checks persistence of settings, shortcuts and tasks in a temporary user folder. Each test writes
 * through one AppControl or settings object and reads back through a new one, so only what reached
 * the files counts. A task names its source by file path or by a shortcut id, and tasks loaded
 * without their shortcuts can't run. The last test saves a copy task and runs it through the
 * windowless runner under the Pro test edition.
 */
using System;
using System.IO;
using NetTopologySuite.Features;
using NetTopologySuite.Geometries;
using Xunit;
using Zalnonor.SpatialManager.Common;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.SpatialManager.WinApp.Base;
using Zalnonor.SpatialManager.Tasks;
using EsriShapefile = NetTopologySuite.IO.Esri.Shapefile;

/// <summary>
/// The settings and the data model, with the user folder moved to a temporary one (the user
/// folder lies under XDG_CONFIG_HOME on Mono).
/// </summary>
public class SettingsTests : UserFolderTest
{
    public SettingsTests() : base(EditionEnum.SpMap_Manager)
    {
    }

    [Fact]
    public void FirstLoadOfShortcutsAddsSamplesShortcutOnlyWhenSamplesFolderExists()
    {
        AppControl control = CreateAppControl();
        string samples = control.GetSamplesPath();
        string file = Path.Combine(control.UserSettings.UserFolder, Constants.ShortcutsXmlFile);
        // With no samples folder, the first load adds no shortcut and writes no shortcuts file.
        Assert.False(Directory.Exists(samples));
        control.LoadShortcuts();
        Assert.Empty(control.ShortCuts);
        Assert.False(File.Exists(file));

        // Created for the second part only and deleted in finally, so later tests find it absent
        // again.
        Directory.CreateDirectory(samples);
        try
        {
            control = CreateAppControl();
            control.LoadShortcuts();
            // Now the first load adds one shortcut to the samples folder and saves the shortcuts
            // file.
            Assert.Equal(samples, Assert.Single(control.ShortCuts).Path);
            Assert.True(File.Exists(file));

            // Later loads read the file and add nothing more.
            control = CreateAppControl();
            control.LoadShortcuts();
            Assert.Equal(samples, Assert.Single(control.ShortCuts).Path);
        }
        finally
        {
            Directory.Delete(samples);
        }
    }

    [Fact]
    public void TaskAddedToCollectionIsSavedAndLoadedAgainAgainstShortcuts()
    {
        AppControl control = CreateAppControl();
        // The shortcut points at the temporary root; its Id is what the task stores as its
        // reference.
        Shortcut shortcut = new Shortcut("data", this.root);
        control.ShortCuts.Add(shortcut);
        control.SaveShortcuts(this, EventArgs.Empty);
        Task task = new Task { Name = "copy" };
        task.Source.ReferenceType = ConnectionReferenceTypes.Shortcut;
        task.Source.ReferenceId = shortcut.Id;
        // Under a shortcut reference the connection string is relative to the shortcut's path:
        // "points.shp" resolves to root/points.shp below.
        task.Source.ConnectionString = "points.shp";
        control.Tasks.Add(task);
        // Adding to the collection saves the tasks file at once, with no separate save call.
        Assert.True(File.Exists(Path.Combine(control.UserSettings.UserFolder, Constants.TasksXmlFile)));

        AppControl loaded = CreateAppControl();
        loaded.LoadShortcuts();
        loaded.LoadTasks();
        Task read = Assert.Single(loaded.Tasks);
        Assert.Equal("copy", read.Name);
        Assert.Equal(Path.Combine(this.root, "points.shp"), read.Source.GetConnectionString());

        // Loaded without its shortcut, the task can't reach its source and doesn't run.
        AppControl withoutShortcuts = CreateAppControl();
        withoutShortcuts.LoadTasks();
        Assert.False(new TaskRunner(withoutShortcuts.CnnManager, withoutShortcuts.Tasks[0]).ExternalExecute());
    }

    [Fact]
    public void ChangedSettingsAreSavedAndReadBackByNewSettings()
    {
        AppUserSettings settings = LoadSettings();
        // The loaded settings place the user folder under the temporary root.
        Assert.StartsWith(this.root, settings.UserFolder);
        settings.SetProxyHost("127.0.0.1");
        settings.SetProxyDomain("domain");
        settings.Language = "es";
        settings.SetWindowMaximized(true);
        // While maximized, the 1900 by 1000 size is not the one read back; the 640 by 480 restore
        // size is.
        settings.SetWindowSize(new System.Drawing.Size(1900, 1000));
        settings.SetRestoreBoundsSize(new System.Drawing.Size(640, 480));
        settings.Save();

        AppUserSettings loaded = LoadSettings();
        Assert.Equal("127.0.0.1", loaded.GetProxyHost());
        Assert.Equal("domain", loaded.GetProxyDomain());
        Assert.Equal("es", loaded.Language);
        Assert.True(loaded.GetWindowMaximized());
        // A maximized window is saved with its normal bounds.
        Assert.Equal(new System.Drawing.Size(640, 480), loaded.GetWindowSize());
    }

    [Fact]
    public void SavedTaskCopiesShapefileLayerIntoAnotherShapefile()
    {
        string source = Path.Combine(this.root, "points.shp");
        EsriShapefile.WriteAllFeatures(new[]
        {
            new Feature(new Point(1, 2), new AttributesTable { { "NAME", "a" } }),
            new Feature(new Point(3, 4), new AttributesTable { { "NAME", "b" } }),
        }, source);
        string target = Path.Combine(this.root, "copy.shp");

        Task task = new Task { Name = "copy" };
        task.Source.ReferenceType = ConnectionReferenceTypes.FilePath;
        task.Source.ConnectionString = source;
        task.Target.ReferenceType = ConnectionReferenceTypes.FilePath;
        task.Target.ConnectionString = target;
        TaskCollection tasks = new TaskCollection();
        tasks.Add(task);
        // Written straight into the user folder's tasks file, where the console runner's LoadApp
        // finds it.
        tasks.SaveToFile(LoadSettings().UserFolder, Constants.TasksXmlFile, true);

        // The saved tasks run without a window in the professional edition.
        LicenseGuard.TestEdition = EditionEnum.Pro;
        ConsoleTaskRunner runner = new ConsoleTaskRunner();
        runner.LoadApp();
        string processed = null;
        // The end event's message carries the processed feature count, "2" for the two points.
        runner.TaskEndExecuting += (sender, e) => processed = e.Message;
        // RunTasks is given the task's name and returns 1 for the single task it ran.
        Assert.Equal(1, runner.RunTasks("copy"));
        Assert.Equal("2", processed);
        Feature[] copied = EsriShapefile.ReadAllFeatures(target);
        Assert.Equal(2, copied.Length);
        // Feature order is kept: the second point written, NAME b, is second in the copy.
        Assert.Equal("b", copied[1].Attributes["NAME"]);
    }
}
