/*
 * Shows a borderless start-up screen that checks the license while it is constructed, then on the
 * first idle moment builds the application's collections, loads user data, applies proxy settings,
 * creates the main window and starts an update check before closing itself. Each step updates the
 * status label and pumps messages, so the Close label or Escape can set a cancel flag between
 * steps. Steps guarded by that flag are skipped once it is set. A flag set before the main window
 * is built leaves mainForm null, as seen through GetMainForm.
 */
using System;
using Zalnonor.Common.UI.Forms;
using Zalnonor.SpatialManager.WinApp.Properties;

internal sealed class SplashForm : OcForm
{
    private Zalnonor.SpatialManager.WinApp.Base.AppControl appControl;

    private string[] arguments;

    /// <summary>
    /// Set by the Close label or the Escape key; LoadApplication reads it between steps.
    /// </summary>
    private bool cancelRequested;

    private Zalnonor.DotNetMap.Data.Providers.Manager providerManager;

    private System.Windows.Forms.Form mainForm;

    private Zalnonor.SpatialManager.DataSources.ShortcutCollection shortcuts;

    private Zalnonor.SpatialManager.Tasks.TaskCollection tasks;

    private Zalnonor.SpatialManager.DataSources.UserDataSourceCollection userDataSources;

    private AppUserSettings userSettings;

    private System.ComponentModel.IContainer components;

    private System.Windows.Forms.Label labelStatus;

    private System.Windows.Forms.Label labelClose;

    private System.Windows.Forms.Label labelCopyright;

    /// <summary>
    /// License checks run only after the labels are filled. If the app is still unlicensed
    /// afterwards, Program.ShowLicenseError gets the px message in floating mode when pe is true,
    /// and the CreateLicenseException result otherwise.
    /// </summary>
    internal SplashForm(string[] args, AppUserSettings settings)
    {
        this.InitializeComponent();
        this.userSettings = settings;
        this.labelStatus.Text = Resources.strLoading;
        this.Text = Zalnonor.Common.AssemblyAttributes.AssemblyProduct(System.Reflection.Assembly.GetExecutingAssembly());
        this.labelClose.Text = 'X'.ToString();
        this.ShowStatus(Resources.strLoadingUserSettings);
        this.labelCopyright.Text = Zalnonor.Common.AssemblyAttributes.AssemblyCopyright(System.Reflection.Assembly.GetExecutingAssembly());
        this.arguments = args;
        LicenseGuard.LoadAppUpgrade();
        SplashForm.CheckLicenseActivation();
        if (LicenseGuard.IsLicensed())
        {
            LicenseGuard.LoadUpgradeByAppLicenseInfo();
            return;
        }
        if (LicenseGuard.FloatingMode && LicenseGuard.pe())
        {
            Program.ShowLicenseError(new Zalnonor.Common.LicenseException(LicenseGuard.px()));
            return;
        }
        Program.ShowLicenseError(LicenseGuard.CreateLicenseException());
    }

    internal bool IsCancelRequested()
    {
        return this.cancelRequested;
    }

    internal System.Windows.Forms.Form GetMainForm()
    {
        return this.mainForm;
    }

    private void OnCloseLabelClick(object sender, EventArgs e)
    {
        this.RequestCancel();
    }

    private void OnSplashKeyDown(object sender, System.Windows.Forms.KeyEventArgs e)
    {
        if (e.KeyCode == System.Windows.Forms.Keys.Escape)
        {
            this.RequestCancel();
        }
    }

    /// <summary>
    /// Activation is tried only when LicenseGuard.pe is true and LicenseGuard.IsLicensed is false. The
    /// proxy's connection validation is reset afterwards, so later web requests check the
    /// connection again.
    /// </summary>
    private static void CheckLicenseActivation()
    {
        if (LicenseGuard.pe() && !LicenseGuard.IsLicensed())
        {
            LicenseGuard.pr();
            Zalnonor.Common.WebRequestProxy.ResetValidateConnection();
            if (LicenseGuard.IsLicensed())
            {
                LicenseGuard.LoadUpgradeByAppLicenseInfo();
                return;
            }
            LicenseGuard.ActivateLicenseDialog();
        }
    }

    private void RequestCancel()
    {
        this.cancelRequested = true;
    }

    protected override void OnLoad(EventArgs e)
    {
        base.OnLoad(e);
        // Loading waits for the first idle moment, so the form can appear before the long work
        // runs on the same thread.
        System.Windows.Forms.Application.Idle += this.OnApplicationIdle;
    }

    private void OnApplicationIdle(object sender, EventArgs e)
    {
        // Unsubscribing first means LoadApplication runs only once, even though Idle fires
        // repeatedly.
        System.Windows.Forms.Application.Idle -= this.OnApplicationIdle;
        this.LoadApplication();
    }

    private void ShowStatus(string message)
    {
        // DoEvents lets pending clicks and key presses run, which is how OnCloseLabelClick and
        // OnSplashKeyDown can set cancelRequested while LoadApplication is busy.
        this.labelStatus.Text = message + StringTable.ctw(-2106693140);
        System.Windows.Forms.Application.DoEvents();
    }

    private void LoadApplication()
    {
        this.ShowStatus(Resources.strLoadingProviders);
        // Both names go on the tile service's skip list before the provider manager is created
        // below.
        Zalnonor.DotNetMap.Data.Providers.TileMapService.Provider.MapNamesToSkip.Add(StringTable.ctw(-2106693146));
        Zalnonor.DotNetMap.Data.Providers.TileMapService.Provider.MapNamesToSkip.Add(StringTable.ctw(-2106693617));
        if (!this.cancelRequested)
        {
            // With cancel already requested, providerManager stays null and is passed as null to
            // AppControl.
            this.providerManager = new Zalnonor.DotNetMap.Data.Providers.Manager();
        }
        this.userDataSources = new Zalnonor.SpatialManager.DataSources.UserDataSourceCollection();
        this.shortcuts = new Zalnonor.SpatialManager.DataSources.ShortcutCollection();
        this.tasks = new Zalnonor.SpatialManager.Tasks.TaskCollection();
        this.appControl = new Zalnonor.SpatialManager.WinApp.Base.AppControl(this.userSettings, this.userDataSources, this.providerManager, this.shortcuts, this.tasks);
        Zalnonor.DotNetMap.CS.SQLiteAdapter.UserFolder = Zalnonor.Common.Utils.GetUserFolderForAssembly(System.Reflection.Assembly.GetExecutingAssembly());
        this.ShowStatus(Resources.strLoadingDataSources);
        if (!this.cancelRequested)
        {
            this.appControl.LoadUserDataSources();
        }
        this.ShowStatus(Resources.strLoadingShortCuts);
        if (!this.cancelRequested)
        {
            this.appControl.LoadShortcuts();
        }
        this.ShowStatus(Resources.strLoadingTasks);
        if (!this.cancelRequested)
        {
            this.appControl.LoadTasks();
        }
        this.ShowStatus(Resources.strLoadingBackgroundMaps);
        if (!this.cancelRequested)
        {
            this.appControl.LoadTilesConfiguration();
            this.appControl.LoadApiKeyConfiguration();
        }
        this.ShowStatus(Resources.strLoadingEnvironment);
        // Proxy values from user settings are applied whether or not cancel was requested.
        Zalnonor.Common.WebRequestProxy.ProxyHost = this.appControl.UserSettings.GetProxyHost();
        Zalnonor.Common.WebRequestProxy.ProxyPort = this.appControl.UserSettings.GetProxyPort();
        Zalnonor.Common.WebRequestProxy.ProxyUser = this.appControl.UserSettings.GetProxyUser();
        Zalnonor.Common.WebRequestProxy.ProxyPassword = this.appControl.UserSettings.GetProxyPassword();
        Zalnonor.Common.WebRequestProxy.ProxyDomain = this.appControl.UserSettings.GetProxyDomain();
        Zalnonor.Common.WebRequestProxy.ProxyWindowsAuthentication = this.appControl.UserSettings.GetProxyWindowsAuthentication();
        Zalnonor.Common.WebRequestProxy.TestUrl = StringTable.ctw(-2106693588);
        if (!this.cancelRequested)
        {
            this.mainForm = new MainForm(this.arguments, this.appControl);
        }
        // Runs as a non-interactive check; if cancel skipped the main window, the owner passed
        // here is null.
        UpdateChecker.StartUpdateCheck(this.mainForm, this.appControl.UserSettings, false);
        base.Close();
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing && (this.components != null))
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.labelStatus = new System.Windows.Forms.Label();
        this.labelClose = new System.Windows.Forms.Label();
        this.labelCopyright = new System.Windows.Forms.Label();
        base.SuspendLayout();
        this.labelStatus.BackColor = System.Drawing.Color.Transparent;
        this.labelStatus.Font = new System.Drawing.Font(StringTable.ctw(-2106693522), 10f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.labelStatus.ForeColor = System.Drawing.Color.White;
        this.labelStatus.ImageAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.labelStatus.Location = new System.Drawing.Point(12, 319);
        this.labelStatus.Name = StringTable.ctw(-2106699198);
        this.labelStatus.Size = new System.Drawing.Size(302, 17);
        this.labelStatus.TabIndex = 1;
        this.labelStatus.Text = StringTable.ctw(-2106693487);
        this.labelStatus.TextAlign = System.Drawing.ContentAlignment.MiddleLeft;
        this.labelStatus.UseCompatibleTextRendering = true;
        this.labelClose.BackColor = System.Drawing.Color.Transparent;
        this.labelClose.Font = new System.Drawing.Font(StringTable.ctw(-2106693443), 8.25f, System.Drawing.FontStyle.Bold, System.Drawing.GraphicsUnit.Point, 0);
        this.labelClose.ForeColor = System.Drawing.Color.White;
        this.labelClose.Location = new System.Drawing.Point(530, 0);
        this.labelClose.Name = StringTable.ctw(-2106693453);
        this.labelClose.Size = new System.Drawing.Size(21, 20);
        this.labelClose.TabIndex = 4;
        this.labelClose.Text = StringTable.ctw(-2106693469);
        this.labelClose.TextAlign = System.Drawing.ContentAlignment.MiddleCenter;
        this.labelClose.UseCompatibleTextRendering = true;
        this.labelClose.Click += this.OnCloseLabelClick;
        this.labelCopyright.Anchor = (System.Windows.Forms.AnchorStyles.Bottom | System.Windows.Forms.AnchorStyles.Right);
        this.labelCopyright.BackColor = System.Drawing.Color.Transparent;
        this.labelCopyright.Font = new System.Drawing.Font(StringTable.ctw(-2106693522), 10f, System.Drawing.FontStyle.Regular, System.Drawing.GraphicsUnit.Point, 0);
        this.labelCopyright.ForeColor = System.Drawing.Color.White;
        this.labelCopyright.Location = new System.Drawing.Point(333, 320);
        this.labelCopyright.Name = StringTable.ctw(-2106693423);
        this.labelCopyright.Size = new System.Drawing.Size(205, 16);
        this.labelCopyright.TabIndex = 9;
        this.labelCopyright.Text = StringTable.ctw(-2106693438);
        this.labelCopyright.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        this.labelCopyright.UseCompatibleTextRendering = true;
        base.AutoScaleDimensions = new System.Drawing.SizeF(6f, 13f);
        base.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.BackgroundImage = Resources.SplashScreen;
        base.ClientSize = new System.Drawing.Size(550, 345);
        base.Controls.Add(this.labelCopyright);
        base.Controls.Add(this.labelClose);
        base.Controls.Add(this.labelStatus);
        this.DoubleBuffered = true;
        base.FormBorderStyle = System.Windows.Forms.FormBorderStyle.None;
        base.MaximizeBox = false;
        base.MinimizeBox = false;
        base.Name = StringTable.ctw(-2106693400);
        base.ShowIcon = false;
        base.ShowInTaskbar = false;
        base.StartPosition = System.Windows.Forms.FormStartPosition.CenterScreen;
        this.Text = StringTable.ctw(-2106692833);
        this.KeyDown += this.OnSplashKeyDown;
        base.ResumeLayout(false);
    }
}
