using System;
using System.Diagnostics;
using System.Reflection;
using System.Security;
using System.Security.Permissions;
using System.Windows.Forms;

/// <summary>
/// Represents the Spatial Manager exception handling Form.
/// </summary>
internal sealed partial class ExceptionDialog : Zalnonor.Common.UI.Forms.OcForm
{
    #region Private fields

    /// <summary>
    /// Kept so the report form opened from "more details" can show the same exception that was
    /// logged.
    /// </summary>
    private Exception m_exception;
    /// <summary>
    /// Set when the event-log write is refused. It is reported only once the dialog is visible, so
    /// the message box has an owner on screen.
    /// </summary>
    private SecurityException m_eventLogSecurityException;
    /// <summary>
    /// Shared by all instances. It holds the time the last error dialog closed. Until one has
    /// closed it is DateTime.MinValue, so the first error never shows the exit button.
    /// </summary>
    private static DateTime closingTime;
    #endregion

    #region Constructors

    /// <summary>
    /// Initializes a new instance of the <see cref="ExceptionDialog"/>
    /// class.
    /// </summary>
    internal ExceptionDialog()
    {
        InitializeComponent();
        // The security warning is deferred to Shown so that it appears over this dialog instead of
        // before it.
        Shown += OnFormShown;
    }

    #endregion

    #region Private methods

    #region Event handlers
    /// <summary>
    /// Handles the <b>Shown</b> event of the form.
    /// </summary>
    /// <param name="sender">The sender of the event.</param>
    /// <param name="e">An <see cref="EventArgs"/> that contains the 
    /// event data.</param>
    private void OnFormShown(object sender, EventArgs e)
    {
        // This is null whenever the event-log write succeeded, and then nothing extra is shown.
        if (m_eventLogSecurityException != null)
        {
            Zalnonor.Common.UI.Dialogs.OcMessageBox.Show(
                    this,
                    Zalnonor.SpatialManager.WinApp.Properties.Resources.strFailedToSaveTheExceptionInTheSource + " " + Zalnonor.Common.Utils.LogAssembly + "." + System.Environment.NewLine + System.Environment.NewLine + m_eventLogSecurityException.Message,
                    Zalnonor.SpatialManager.WinApp.Properties.Resources.strError,
                    Zalnonor.Common.UI.Dialogs.OcMessageBoxButtons.OK,
                    Zalnonor.Common.UI.Dialogs.OcMessageBoxIcon.Error);
        }
    }

    /// <summary>
    /// Handles the <b>Click</b> event of the m_okButton control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="EventArgs"/> that contains the 
    /// event data.</param>
    private void OnOkButtonClick(object sender, EventArgs e)
    {
        Close();
    }

    /// <summary>
    /// Handles the <b>Click</b> event of the m_exitButton control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="EventArgs"/> that contains the 
    /// event data.</param>
    private void OnExit(object sender, EventArgs e)
    {
        // This ends the process immediately, without returning a DialogResult to the caller.
        System.Environment.Exit(0);
    }
    #endregion

    /// <summary>
    /// Handles the <b>Click</b> event of the 
    /// m_moreDetailsButton control.
    /// </summary>
    /// <param name="sender">The source of the event.</param>
    /// <param name="e">An <see cref="EventArgs"/> that contains the 
    /// event data.</param>
    private void OnMoreDetailsButtonClick(object sender, EventArgs e)
    {            
        string reportFile = Zalnonor.SpatialManager.WinApp.Properties.Resources.strExceptionRepotIsNotAvailable;
        // The report file path is used only when a report is available. Otherwise the report form
        // gets the localized "not available" text in its place.
        if (!LicenseGuard.IsReportUnavailable())
        {
            reportFile = LicenseGuard.GetExceptionReportFile();
        }

        using (Zalnonor.SpatialManager.Common.UI.Forms.ExceptionReportForm form = new Zalnonor.SpatialManager.Common.UI.Forms.ExceptionReportForm(m_exception, reportFile))
        {
            form.ShowDialog(this);
        }
    }



    /// <summary>
    /// Handles the <b>FormClosing</b> event.
    /// </summary>
    /// <param name="sender">The sender passed to the event.</param>
    /// <param name="e">The <see cref="FormClosingEventArgs"/> that contains
    /// the event data.</param>
    private void OnFormClosing(object sender,
        FormClosingEventArgs e)
    {

        // Recorded on every close so that the next ShowErrorDialog can tell whether a new error
        // follows right after this one.
        ExceptionDialog.closingTime = System.DateTime.Now;
    }
    #endregion

  #region Internal Methods
    /// <summary>
  /// Shows the exception form.
  /// </summary>
  /// <param name="owner">The owner form.</param>
  /// <param name="exception">The exception.</param>
  /// <returns>A System.Windows.Forms.DialogResult.</returns>
  static internal System.Windows.Forms.DialogResult ShowException(System.Windows.Forms.IWin32Window owner, System.Exception exception)
  {
        // The dialog is disposed as soon as it returns. Only the DialogResult is passed back to
        // the caller.
        using (ExceptionDialog dlg = new ExceptionDialog())
        {
            return dlg.ShowErrorDialog(owner, exception);
        } 
  }

  /// <summary>
  /// Shows the exception form.
  /// </summary>
  /// <param name="owner">The owner form.</param>
  /// <param name="exception">The exception.</param>
  /// <returns>A System.Windows.Forms.DialogResult.</returns>
  internal System.Windows.Forms.DialogResult ShowErrorDialog(System.Windows.Forms.IWin32Window owner, System.Exception exception)
  {
                

      if (exception == null)
          throw new Zalnonor.Common.AppException("ExceptionForm.ShowExceptionForm(..)", new System.ArgumentNullException("exception"));

      // Exit is offered only when this error arrives less than 2 seconds after the previous dialog
      // closed. For example, a close at 10:00:00.0 and a new error at 10:00:01.5 shows Exit, while
      // a new error at 10:00:02.0 does not.
      m_exitButton.Visible = (System.DateTime.Now.Subtract(closingTime) < new System.TimeSpan(0,0,2)) ;


      string exceptionMessage = Zalnonor.Common.Utils.CreateExceptionReport(
          System.Reflection.Assembly.GetExecutingAssembly(), exception);

      // Write the exception to the event log :

      try
      {
          // A SecurityException here is swallowed so the user still sees the error. Any other
          // exception from the write propagates out of this method.
          System.Diagnostics.EventLog.WriteEntry(
              Zalnonor.Common.Utils.LogAssemblyTitle, exceptionMessage,
              System.Diagnostics.EventLogEntryType.Error);
      }
      catch (System.Security.SecurityException ex)
      {
          m_eventLogSecurityException = ex;
      }

      m_exception = exception;

      // The text box gets the processed message, while the event log gets the full report built
      // above.
      m_exceptionDetails.Text = Zalnonor.Common.Utils.ProcessExceptionMessage(exception);

      return ShowDialog(owner);
  }

    #endregion
}
