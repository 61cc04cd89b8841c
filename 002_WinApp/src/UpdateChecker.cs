/*
 * Runs an update check on a BackgroundWorker and marshals its results back to the main window's
 * thread, and separately writes command-line arguments to a file in the user folder.
 * StartUpdateCheck stores the settings, the interactive flag and an optional progress window in
 * static fields that the worker, the cancel handler and the completion handler all share; a second
 * call replaces them. The worker fetches version data, compares versions and invokes the offer or
 * the no-update message on the form. Any exception thrown on the worker ends up in
 * OnRunWorkerCompleted.
 */
using System;
using System.ComponentModel;
using System.IO;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.SpatialManager.WinApp.Properties;

internal static partial class UpdateChecker
{
    private static BackgroundWorker worker;

    private static AppUserSettings settings;

    private static bool interactive;

    private static ProgressForm progressForm;

    private static bool cancelled;

    /// <summary>
    /// Arguments are joined with a separator from the string table, with none before the first; an
    /// empty array writes an empty file. While text is still empty no separator is added, so { "",
    /// "a" } writes just a.
    /// </summary>
    internal static void WriteArgumentsFile(string[] args)
    {
        // Named "temp." + GUID so that the first instance's watcher ("temp.*") sees it.
        string path = new AppUserSettings().UserFolder + Path.DirectorySeparatorChar.ToString() + "temp." + Guid.NewGuid().ToString() + StringTable.ctw(-2106714236);
        string text = string.Empty;
        for (int i = 0; i < args.Length; i++)
        {
            string argument = args[i];
            if (!string.IsNullOrEmpty(text))
            {
                text += StringTable.ctw(-2106690526);
            }
            text += argument;
        }
        File.WriteAllText(path, text);
    }

    /// <summary>
    /// Resets cancelled and builds the update URL before the worker starts. The owner goes to the
    /// worker as its argument and OnDoWork casts it to MainForm, so any other form type arrives
    /// there as null.
    /// </summary>
    internal static void StartUpdateCheck(System.Windows.Forms.Form owner, AppUserSettings userSettings, bool showProgress)
    {
        UpdateChecker.cancelled = false;
        userSettings.BuildUpdateUrl();
        UpdateChecker.settings = userSettings;
        UpdateChecker.interactive = showProgress;
        UpdateChecker.worker = new BackgroundWorker();
        if (showProgress)
        {
            UpdateChecker.progressForm = new ProgressForm();
            UpdateChecker.progressForm.AddCancelHandler(UpdateChecker.OnProgressCancelled);
            UpdateChecker.progressForm.Show(owner);
        }
        UpdateChecker.worker.DoWork += UpdateChecker.OnDoWork;
        UpdateChecker.worker.RunWorkerCompleted += UpdateChecker.OnRunWorkerCompleted;
        UpdateChecker.worker.RunWorkerAsync(owner);
    }

    private static void CheckForUpdate(MainForm form, AppUserSettings userSettings)
    {
        UpdateChecker.PendingUpdate pending = new UpdateChecker.PendingUpdate();
        pending.Form = form;
        pending.Settings = userSettings;
        pending.Update = Zalnonor.Common.AppUpdater.GetVersion(new Uri(pending.Settings.UpdateUrl), pending.Settings.Language);
        pending.InstallerPath = pending.Settings.UserFolder + Path.DirectorySeparatorChar + pending.Settings.InstallerMsiName;
        if (File.Exists(pending.InstallerPath))
        {
            // Any file at the installer path is deleted on every check, even when no update
            // follows.
            File.Delete(pending.InstallerPath);
        }
        pending.CurrentVersion = new Version(Zalnonor.Common.AssemblyAttributes.AssemblyVersion(System.Reflection.Assembly.GetExecutingAssembly()));
        pending.CurrentVersion = new Version(pending.CurrentVersion.Major, pending.CurrentVersion.Minor, pending.CurrentVersion.Build);
        pending.Settings.ChangeLogUrl = pending.Update.InfoUrl;
        if (!UpdateChecker.cancelled)
        {
            if (UpdateChecker.interactive)
            {
                // Calls CloseProgressForm on the form's thread through a delegate created on first
                // use and then reused.
                pending.Form.Invoke(UpdateChecker.CachedInvokers.cachedInvoker ?? (UpdateChecker.CachedInvokers.cachedInvoker = new System.Windows.Forms.MethodInvoker(UpdateChecker.CachedInvokers.Instance.CloseProgressForm)));
            }
            if (LicenseGuard.Remaining != LicenseGuard.LicenseLevel.Trial)
            {
                if (pending.Settings.CheckForUpdates || pending.Settings.LastCheckedUpdateVersion < pending.Update.NewVersion)
                {
                    if (pending.CurrentVersion.CompareTo(pending.Update.NewVersion) < 0)
                    {
                        pending.Settings.CheckForUpdates = true;
                        // Returning here skips the no-update message below.
                        pending.Form.Invoke(new System.Windows.Forms.MethodInvoker(pending.OfferUpdate));
                        return;
                    }
                }
            }
            if (UpdateChecker.interactive)
            {
                pending.Form.Invoke(new System.Windows.Forms.MethodInvoker(pending.ShowNoUpdate));
            }
        }
    }

    /// <summary>
    /// The flag stops CheckForUpdate from showing results, but it does not interrupt a server
    /// request that is already running.
    /// </summary>
    private static void OnProgressCancelled(object sender, EventArgs e)
    {
        UpdateChecker.cancelled = true;
        UpdateChecker.progressForm.Close();
        UpdateChecker.progressForm.Dispose();
    }

    private static void OnDoWork(object sender, DoWorkEventArgs e)
    {
        UpdateChecker.CheckForUpdate(e.Argument as MainForm, UpdateChecker.settings);
    }

    /// <summary>
    /// Runs on the window's thread. A check that failed (no answer from the update server) closes
    /// the progress window, and an interactive one that was not cancelled tells the user to check
    /// the connection and the proxy.
    /// </summary>
    private static void OnRunWorkerCompleted(object sender, RunWorkerCompletedEventArgs e)
    {
        if (e.Error != null)
        {
            UpdateChecker.CachedInvokers.Instance.CloseProgressForm();
            if (UpdateChecker.interactive && !UpdateChecker.cancelled)
            {
                OcMessageBox.Show(null, Resources.strCheckInternetAndProxy, OcMessageBoxType.Warning, OcMessageBoxButtons.OK);
            }
        }
    }

    [Serializable]
    private sealed partial class CachedInvokers
    {
        public static System.Windows.Forms.MethodInvoker cachedInvoker;

        public static readonly UpdateChecker.CachedInvokers Instance = new UpdateChecker.CachedInvokers();
    }

    private sealed partial class PendingUpdate
    {
        /// <summary>
        /// Trimmed to three parts by CheckForUpdate before it is compared with the server's
        /// version.
        /// </summary>
        public Version CurrentVersion;

        public Zalnonor.Common.Objects.AppUpdate Update;

        public MainForm Form;

        public AppUserSettings Settings;

        /// <summary>
        /// The user folder joined with the configured installer name.
        /// </summary>
        public string InstallerPath;
    }
}
