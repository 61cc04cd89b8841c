using System.Diagnostics;
using System.Globalization;
using Zalnonor.Common.UI.Dialogs;
using Zalnonor.SpatialManager.WinApp.Properties;

/// <summary>
/// The steps of the update check that run on the window's thread: closing the progress window,
/// offering the newer version and telling that there is none.
/// </summary>
internal static partial class UpdateChecker
{
    private sealed partial class CachedInvokers
    {
        /// <summary>The answer is in: the progress window of an interactive check closes.</summary>
        internal void CloseProgressForm()
        {
            if (UpdateChecker.progressForm != null && !UpdateChecker.progressForm.IsDisposed)
            {
                UpdateChecker.progressForm.Close();
                UpdateChecker.progressForm.Dispose();
            }
        }
    }

    private sealed partial class PendingUpdate
    {
        /// <summary>
        /// Offers the newer version; it is remembered as checked, and its page is opened when the
        /// user agrees.
        /// </summary>
        internal void OfferUpdate()
        {
            this.Settings.LastCheckedUpdateVersion = this.Update.NewVersion;
            this.Settings.Save();
            string text = string.Format(CultureInfo.CurrentCulture, Resources.strVersion0, this.Update.NewVersion);
            if (OcMessageBox.Show(this.Form, text, OcMessageBoxType.Question, OcMessageBoxButtons.YesNo) == OcDialogResult.Yes && !string.IsNullOrEmpty(this.Update.InfoUrl))
            {
                Process.Start(this.Update.InfoUrl);
            }
        }

        /// <summary>Tells that the running version is the newest.</summary>
        internal void ShowNoUpdate()
        {
            OcMessageBox.Show(this.Form, Resources.strThereAreNoUpdates, OcMessageBoxType.Information, OcMessageBoxButtons.OK);
        }
    }
}
