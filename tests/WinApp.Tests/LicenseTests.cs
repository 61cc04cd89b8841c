/*
 * Pins down the licence guard: with no test edition, every check refuses and reports the
 * validation-failed text. Setting the static test edition makes the checks pass, and constructors
 * that check stop throwing. The other tests drive the trial dialog and the exception dialog
 * through the dialog tests' modal-catching helper and record their texts. A test that sets the
 * test edition clears it in finally, since the others here expect it null.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Forms;
using Xunit;
using Zalnonor.Common;
using Zalnonor.SpatialManager.Common.UI.Dialogs;
using Zalnonor.SpatialManager.Common.UI.Forms;
using Zalnonor.SpatialManager.Common.Utils;
using Zalnonor.SpatialManager.WinApp.Properties;

public class LicenseTests
{
    [Fact]
    public void EveryCheckRefusesByDefault()
    {
        // Precondition for the rest: no earlier test left a test edition set.
        Assert.Null(LicenseGuard.TestEdition);
        Assert.False(LicenseGuard.IsLicensed());
        Assert.False(Bootstrap.jd());
        Assert.False(LicenseGuard.pe());
        Assert.Equal(LicenseGuard.LicenseLevel.Trial, LicenseGuard.Remaining);
        Assert.Equal(Resources.strLicenseValidationFailed, LicenseGuard.GetLicenseDescription());
        LicenseException refusal = LicenseGuard.CreateLicenseException();
        Assert.Equal(Resources.strLicenseValidationFailed, refusal.Message);
        // A refusal carries int.MinValue as its remaining trial days, not a real count.
        Assert.Equal(int.MinValue, refusal.TrialVersionRemainingDays);
    }

    [Fact]
    public void AConstructorThatChecksThrowsTheRefusal()
    {
        // ConnectionSettings checks the licence in its constructor, so creating one while
        // unlicensed throws the refusal.
        LicenseException refusal = Assert.Throws<LicenseException>(() => new ConnectionSettings());
        Assert.Equal(Resources.strLicenseValidationFailed, refusal.Message);
    }

    [Fact]
    public void TestEditionStandsBehindTheCheck()
    {
        LicenseGuard.TestEdition = EditionEnum.Pro;
        try
        {
            Assert.True(LicenseGuard.IsLicensed());
            Assert.True(Bootstrap.jd());
            Assert.Equal(EditionEnum.Pro, LicenseGuard.GetCurrentEdition());
            Assert.Equal(LicenseGuard.LicenseLevel.Unlimited, LicenseGuard.Remaining);
            // Under the Pro edition the same constructor succeeds.
            Assert.NotNull(new ConnectionSettings());
        }
        finally
        {
            LicenseGuard.TestEdition = null;
        }
    }

    [Fact]
    public void RefusalDialogRaisesItsActionsWithTheKey()
    {
        // The trailing booleans decide which buttons show; with these values the second button is
        // hidden, as asserted below.
        using (TrialVersionDialog dialog = new TrialVersionDialog(-1, SpmProductEnum.Desktop, LicenseGuard.GetCurrentEdition(), Resources.strLicenseValidationFailed, Resources.strNetworkLicenseError, false, true, true))
        {
            string infoKey = null;
            object setSender = null;
            dialog.ActivationKey = "KEY-1";
            dialog.ViewLicenseInfoClicked += (s, e) => infoKey = e.ActivationKey;
            dialog.SetLicenseClicked += (s, e) => setSender = s;
            dialog.Show();
            Application.DoEvents();
            Button[] buttons = dialog.Controls.OfType<Button>().ToArray();
            // Buttons are addressed by their position in Controls, so reordering the dialog's
            // controls changes what each index presses.
            Assert.False(buttons[1].Visible);
            // The two visible buttons are pressed; together they must raise both events, one
            // carrying the key set above, the other with the dialog as sender.
            buttons[2].PerformClick();
            buttons[0].PerformClick();
            Assert.Equal("KEY-1", infoKey);
            Assert.Same(dialog, setSender);
        }
    }

    [Fact]
    public void AKeySetInTheDialogIsRefusedByTheServer()
    {
        using (TrialVersionDialog dialog = new TrialVersionDialog(-1, SpmProductEnum.Desktop, LicenseGuard.GetCurrentEdition(), Resources.strLicenseValidationFailed, Resources.strLicenseValidationFailed, false))
        {
            dialog.ActivationKey = "KEY-2";
            dialog.Show();
            Application.DoEvents();
            List<string> shown = new List<string>();
            // Activation from the dialog must show exactly one modal holding the validation-failed
            // text and leave the licence refused.
            DialogsTests.WhileModal(() => LicenseGuard.ActivateLicenseDialog(dialog), form =>
            {
                shown.Add(string.Join("|", ToolJobsTests.Descendants(form).Select(c => c.Text)));
                form.BeginInvoke(new Action(form.Close));
            });
            Assert.Single(shown);
            Assert.Contains(Resources.strLicenseValidationFailed, shown[0]);
            Assert.False(LicenseGuard.IsLicensed());
        }
    }

    [Fact]
    public void ExceptionDialogShowsTheErrorAndItsReport()
    {
        string details = null;
        string[] report = null;
        // The exception dialog is modal, so WhileModal catches it and then the report window its
        // More details button opens.
        DialogsTests.WhileModal(() => ExceptionDialog.ShowException(null, new InvalidOperationException("broken")), form =>
        {
            if (form is ExceptionDialog)
            {
                details = form.Controls.OfType<TextBox>().Single().Text;
                Button more = form.Controls.OfType<Button>().Single(b => b.Name == "m_moreDetailsButton");
                // Posted so the tick handler returns before the report window opens modally.
                form.BeginInvoke(new Action(more.PerformClick));
            }
            else
            {
                report = form.Controls.OfType<TextBox>().Select(t => t.Text).ToArray();
                // The report window closes first, then its owner, the exception dialog, so
                // ShowException returns and WhileModal ends.
                form.BeginInvoke(new Action(() => { form.Close(); ((Form)form.Owner).Close(); }));
            }
        });
        Assert.Contains("broken", details);
        // The report holds the not-available notice and a line with the exception's message.
        Assert.Contains(Resources.strExceptionRepotIsNotAvailable, report);
        Assert.Contains(report, t => t.Contains("broken"));
    }
}
