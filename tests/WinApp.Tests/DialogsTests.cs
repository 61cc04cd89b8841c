/*
 * Drives the application's dialogs without a user. Each test shows a form and lets WhileModal's
 * timer catch the modal windows that open, reading their texts or pressing their buttons. It then
 * checks, through LoadSettings, what reached the temporary user folder. Private controls of the
 * settings dialog are reached by reflection through Field. The update check points the web proxy
 * at a local server and accepts only that server's certificate. It then resets every static it
 * changed in a finally block, so later tests run against defaults.
 */
using System;
using System.Collections.Generic;
using System.Drawing.Drawing2D;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Windows.Forms;
using Xunit;
using Zalnonor.DotNetMap.Data.Providers;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.DataSources;
using Zalnonor.SpatialManager.Tasks;
using Zalnonor.SpatialManager.WinApp.Base;

/// <summary>
/// The settings dialog, the about box and the update check, behind the licence check and with the
/// user folder moved to a temporary one.
/// </summary>
public class DialogsTests : UserFolderTest
{
    /// <summary>
    /// Passes SpMap_Manager to the base class as the edition these dialogs are opened under.
    /// </summary>
    public DialogsTests() : base(EditionEnum.SpMap_Manager)
    {
    }

    /// <summary>
    /// Runs action while a timer hands each modal form that opens, once, to onModal.
    /// </summary>
    internal static void WhileModal(Action action, Action<Form> onModal)
    {
        // Forms already handed over are kept here, so a modal form that stays open over several
        // ticks reaches onModal once; seen.Add returns false for repeats.
        HashSet<Form> seen = new HashSet<Form>();
        // A Windows Forms timer ticks on the UI thread and only while messages are pumped, by the
        // modal loop of a ShowDialog or by DoEvents inside action; at 50 ms a new dialog is
        // handled within about one tick of appearing.
        using (Timer timer = new Timer { Interval = 50 })
        {
            timer.Tick += (s, e) =>
            {
                // ToArray takes a snapshot first, because onModal closes or opens forms and so
                // changes Application.OpenForms while it would be enumerated.
                foreach (Form form in Application.OpenForms.Cast<Form>().Where(f => f.Modal && f.Visible && seen.Add(f)).ToArray())
                {
                    onModal(form);
                }
            };
            // Started before action so that the dialogs action opens and blocks on are caught;
            // leaving the using block disposes the timer once action returns.
            timer.Start();
            action();
        }
    }

    private static T Field<T>(object owner, string name)
    {
        // Reads a private instance field by name; a wrong name makes GetField return null and the
        // call throws, and a wrong T fails the cast.
        return (T)owner.GetType().GetField(name, BindingFlags.Instance | BindingFlags.NonPublic).GetValue(owner);
    }

    private static SpatialSettingsForm ShowSettings(AppUserSettings settings, params Guid[] symbolIds)
    {
        SpatialSettingsForm form = new SpatialSettingsForm();
        // Every offered symbol id gets an 8 by 8 bitmap and NaN sizes; with no ids the dialog gets
        // an empty list and dictionary.
        form.ReadSettings(settings, symbolIds.ToList().AsReadOnly(), symbolIds.ToDictionary(id => id, id => new SymbolData(id, new System.Drawing.Bitmap(8, 8), double.NaN, double.NaN)));
        form.Show();
        // Pumping messages once lets the shown form finish loading before the test touches its
        // controls.
        Application.DoEvents();
        return form;
    }

    [Fact]
    public void SettingChangedInTheDialogOfTheMainWindowIsSavedOnOkAndReadBack()
    {
        AppUserSettings settings = LoadSettings();
        Assert.Equal(SmoothingMode.AntiAlias, settings.GetMapSmoothingMode());
        List<ToolStrip> strips = new List<ToolStrip>();
        List<string> others = new List<string>();
        string keyed = null;
        // The window is built over the loaded settings, so what the dialog writes on OK is what is
        // read back from the user folder below.
        using (MainForm main = new MainForm(new string[0], new AppControl(settings, new UserDataSourceCollection(), new Manager(), new ShortcutCollection(), new TaskCollection())))
        {
            main.Show();
            Application.DoEvents();
            // The language, unset in a new user folder, is set by the dialog unchanged: no restart message.
            // A key is set in the API keys dialog the settings dialog opens.
            WhileModal(() => MainFormTests.FindItem(main, "buttonItem62").PerformClick(), form =>
            {
                // The clicks are posted with BeginInvoke so the tick handler returns first; the
                // API keys dialog then blocks until the next branch accepts it, so OK is pressed
                // only after the key is set.
                if (form is SpatialSettingsForm)
                {
                    strips.AddRange(ToolJobsTests.Descendants(form).OfType<ToolStrip>());
                    // Index 0 of the quality box is the choice read back below as
                    // SmoothingMode.None, against the AntiAlias asserted before the dialog opened.
                    Field<DevComponents.DotNetBar.ComboBoxItem>(form, "qualityModeComboBox").SelectedIndex = 0;
                    form.BeginInvoke(new Action(() =>
                    {
                        Field<DevComponents.DotNetBar.ButtonItem>(form, "apiKeysButton").RaiseClick();
                        form.Controls.OfType<Button>().Single(b => b.Name == "okButton").PerformClick();
                    }));
                }
                else if (form is Zalnonor.DotNetMap.UI.Forms.ProviderApiKeysSettings)
                {
                    // The library's keyed providers are listed from the start.
                    DataGridViewRow provider = ToolJobsTests.Descendants(form).OfType<DataGridView>().Single().Rows[0];
                    // Column 0 holds the provider's name, kept to find its saved key after reload;
                    // column 1 takes the key.
                    keyed = (string)provider.Cells[0].Value;
                    provider.Cells[1].Value = "key";
                    form.AcceptButton.PerformClick();
                }
                else
                {
                    // Any other modal, such as a restart message, is recorded and closed so the
                    // test fails on Assert.Empty instead of hanging on it.
                    others.Add(form.GetType().Name);
                    form.Close();
                }
            });
        }
        Assert.Empty(others);
        // Settings are loaded afresh for each check, so these see what OK saved rather than the
        // object the dialog wrote into.
        Assert.Equal(SmoothingMode.None, LoadSettings().GetMapSmoothingMode());
        Assert.Equal("key", LoadSettings().GetApiKeys().Single(k => k.Name == keyed).UserApiKey);
        // The closed dialog disposed its item strips, else Mono finalizes them at exit and fails.
        Assert.All(strips, s => Assert.True(s.IsDisposed));
    }

    [Fact]
    public void OkKeepsTheStoredSymbolWhenTheDialogDoesNotOfferIt()
    {
        AppUserSettings settings = LoadSettings();
        // One new random id is offered, which can't match the stored symbol, so the dialog has no
        // entry to select for it.
        using (SpatialSettingsForm form = ShowSettings(settings, Guid.NewGuid()))
        {
            form.Controls.OfType<Button>().Single(b => b.Name == "okButton").PerformClick();
            // True means the dialog closed with OK; the symbol id read back must still be the
            // default, not the only offered id.
            Assert.True(form.WriteSettings(settings));
        }
        Assert.Equal(new AppUserSettings().GetMapFeatureSymbolId(), LoadSettings().GetMapFeatureSymbolId());
    }

    [Fact]
    public void ProxyAndApiKeyButtonsOpenTheirDialogs()
    {
        AppUserSettings settings = LoadSettings();
        using (SpatialSettingsForm form = ShowSettings(settings))
        {
            List<Type> shown = new List<Type>();
            // Each button opens its own modal; posting Close lets that click's dialog return so
            // the loop moves to the next button.
            foreach (string button in new[] { "proxyButton", "apiKeysButton" })
            {
                WhileModal(() => Field<DevComponents.DotNetBar.ButtonItem>(form, button).RaiseClick(), modal =>
                {
                    shown.Add(modal.GetType());
                    modal.BeginInvoke(new Action(modal.Close));
                });
            }
            Assert.Equal(new[] { typeof(Zalnonor.Common.UI.Forms.ProxySettings), typeof(Zalnonor.DotNetMap.UI.Forms.ProviderApiKeysSettings) }, shown);
            // Closed by Cancel, nothing is written back.
            form.Close();
            Assert.False(form.WriteSettings(settings));
        }
    }

    [Fact]
    public void AboutBoxShowsTheVersionAndTheLicenceDescription()
    {
        using (AboutForm form = new AboutForm(LoadSettings()))
        {
            form.Show();
            Application.DoEvents();
            string[] texts = form.Controls.OfType<Label>().Select(l => l.Text).ToArray();
            Assert.Contains(texts, t => t.StartsWith(typeof(AboutForm).Assembly.GetName().Version.ToString() + " ", StringComparison.Ordinal));
            // Another label must equal, as a whole, the description the licence guard gives.
            Assert.Contains(LicenseGuard.GetLicenseDescription(), texts);
        }
    }

    [Fact]
    public void LicenceActionsOfTheDialogAreRefusedByTheServer()
    {
        using (SpatialSettingsForm form = ShowSettings(LoadSettings()))
        {
            // Tab 2 holds the licence options; it is selected and messages pumped so its controls
            // are laid out before their buttons are collected.
            Field<DevComponents.DotNetBar.SuperTabControl>(form, "tabControlMain").SelectedTabIndex = 2;
            Application.DoEvents();
            Control options = Field<Control>(form, "licenseOptions");
            // Buttons are taken one level down, inside each direct child of the options control.
            Button[] actions = options.Controls.Cast<Control>().SelectMany(c => c.Controls.OfType<Button>()).ToArray();
            List<string> shown = new List<string>();
            // Each of the four buttons must open exactly one message, and every message must
            // contain the validation-failed text.
            WhileModal(() => Array.ForEach(actions, b => b.PerformClick()), modal =>
            {
                shown.Add(string.Join("|", ToolJobsTests.Descendants(modal).Select(c => c.Text)));
                modal.BeginInvoke(new Action(modal.Close));
            });
            Assert.Equal(4, shown.Count);
            Assert.All(shown, text => Assert.Contains(Zalnonor.SpatialManager.WinApp.Properties.Resources.strLicenseValidationFailed, text));
        }
    }

    /// <summary>
    /// Runs an interactive update check of the settings against the local web server (set as the
    /// proxy, its certificate trusted) answering the given version (none: the server is stopped);
    /// returns the texts of the message boxes it shows, after which no progress window is left.
    /// </summary>
    private static List<string> CheckForUpdate(AppUserSettings settings, Version latest)
    {
        // Port 0 lets the system pick a free port, read back from LocalEndpoint for the proxy
        // port.
        System.Net.Sockets.TcpListener server = LocalWebServer.Start(0);
        // A null version gives the server no answer to send; the listener is also stopped below in
        // that case.
        LocalWebServer.LatestVersion = latest?.ToString();
        Zalnonor.Common.WebRequestProxy.ProxyHost = "127.0.0.1";
        Zalnonor.Common.WebRequestProxy.ProxyPort = ((System.Net.IPEndPoint)server.LocalEndpoint).Port;
        // Only a certificate whose hash equals the local server's is accepted, so the update
        // request through the proxy is answered by that server alone.
        System.Net.ServicePointManager.ServerCertificateValidationCallback = (sender, certificate, chain, errors) => certificate.GetCertHashString() == LocalWebServer.Certificate.GetCertHashString();
        if (latest == null)
        {
            // Stopping the listener before the check makes the connection fail, the no-answer
            // case.
            server.Stop();
        }
        List<string> shown = new List<string>();
        try
        {
            using (MainForm form = new MainForm())
            {
                // The answer comes back through the window's handle; the window itself isn't shown.
                Assert.NotEqual(IntPtr.Zero, form.Handle);
                WhileModal(() =>
                {
                    UpdateChecker.StartUpdateCheck(form, settings, true);
                    DateTime end = DateTime.Now.AddSeconds(20);
                    // The wait ends on the first recorded message box or after 20 seconds;
                    // DoEvents both delivers the answer to the window and lets the timer tick that
                    // records the box.
                    while (shown.Count == 0 && DateTime.Now < end)
                    {
                        Application.DoEvents();
                        System.Threading.Thread.Sleep(20);
                    }
                }, modal =>
                {
                    shown.Add(string.Join("|", ToolJobsTests.Descendants(modal).Select(c => c.Text)));
                    modal.BeginInvoke(new Action(modal.Close));
                });
                Application.DoEvents();
                // Once the message box is closed, no visible progress window may remain.
                Assert.DoesNotContain(Application.OpenForms.Cast<Form>(), open => open is ProgressForm && open.Visible);
            }
        }
        finally
        {
            // Every static changed above is reset even when an assert fails, so the proxy and the
            // certificate callback don't reach other tests.
            server.Stop();
            System.Net.ServicePointManager.ServerCertificateValidationCallback = null;
            LocalWebServer.LatestVersion = null;
            Zalnonor.Common.WebRequestProxy.ProxyHost = null;
            Zalnonor.Common.WebRequestProxy.ProxyPort = 0;
        }
        return shown;
    }

    [Fact]
    public void UpdateCheckOffersANewerVersionAndNotAnEqualOneAndTellsOfNoAnswer()
    {
        AppUserSettings settings = LoadSettings();
        Version current = typeof(MainForm).Assembly.GetName().Version;
        Version newer = new Version(current.Major + 1, 0, 0);
        string offer = Assert.Single(CheckForUpdate(settings, newer));
        Assert.Contains(string.Format(System.Globalization.CultureInfo.CurrentCulture, Zalnonor.SpatialManager.WinApp.Properties.Resources.strVersion0, newer), offer);
        // The offered version is also stored as the last checked one and read back from the saved
        // settings.
        Assert.Equal(newer, LoadSettings().LastCheckedUpdateVersion);

        string none = Assert.Single(CheckForUpdate(settings, new Version(current.Major, current.Minor, current.Build)));
        Assert.Contains(Zalnonor.SpatialManager.WinApp.Properties.Resources.strThereAreNoUpdates, none);
        Assert.StartsWith("https://", settings.UpdateUrl);

        // With no answer, the user is told to check the connection and its proxy.
        string failed = Assert.Single(CheckForUpdate(settings, null));
        Assert.Contains(Zalnonor.SpatialManager.WinApp.Properties.Resources.strCheckInternetAndProxy, failed);
    }

    [Fact]
    public void FilesOfASecondInstanceAreOpenedByTheFirst()
    {
        string shapefile = Path.Combine(this.root, "points.shp");
        // A one-point shapefile in the temporary root is the file handed over as if by a second
        // instance.
        NetTopologySuite.IO.Esri.Shapefile.WriteAllFeatures(new[] { new NetTopologySuite.Features.Feature(new NetTopologySuite.Geometries.Point(1, 2), new NetTopologySuite.Features.AttributesTable { { "NAME", "a" } }) }, shapefile);
        AppControl control = CreateAppControl();
        using (MainForm form = new MainForm(new string[0], control))
        {
            form.Show();
            Application.DoEvents();
            // Writing the arguments file is the second instance's side; the running window must
            // open the file in a map tab and leave no temp file in the user folder.
            UpdateChecker.WriteArgumentsFile(new[] { shapefile });
            DateTime end = DateTime.Now.AddSeconds(10);
            // Waits up to 10 seconds, pumping messages, for the first map tab to appear.
            while (form.MapView.MapTabs.Count == 0 && DateTime.Now < end)
            {
                Application.DoEvents();
                System.Threading.Thread.Sleep(20);
            }
            Assert.Single(form.MapView.MapTabs);
            Assert.Empty(Directory.GetFiles(control.UserSettings.UserFolder, "temp.*"));
        }
    }

    [Fact]
    public void UnhandledErrorShowsTheExceptionDialog()
    {
        List<Form> shown = new List<Form>();
        // Given an exception that is not a licence one, ShowLicenseError must open exactly one
        // modal, the exception dialog.
        WhileModal(() => Program.ShowLicenseError(new InvalidOperationException("broken")), modal =>
        {
            shown.Add(modal);
            modal.BeginInvoke(new Action(modal.Close));
        });
        Assert.IsType<ExceptionDialog>(Assert.Single(shown));
    }
}
