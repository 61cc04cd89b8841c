using System;
using System.Drawing;
using System.Windows.Forms;

/// <summary>
/// A small window with a running progress bar and a cancel button, shown while a background job
/// (the update check) runs; the cancel handler is given with AddCancelHandler.
/// </summary>
internal sealed class ProgressForm : Form
{
    private readonly Button cancelButton = new Button { Dock = DockStyle.Bottom, Name = "cancelButton" };

    internal ProgressForm()
    {
        this.Controls.Add(new ProgressBar { Style = ProgressBarStyle.Marquee, Dock = DockStyle.Top, Height = 20 });
        this.Controls.Add(this.cancelButton);
        this.ClientSize = new Size(300, 56);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.ControlBox = false;
        this.ShowInTaskbar = false;
        this.StartPosition = FormStartPosition.CenterParent;
    }

    /// <summary>Runs the handler when the user cancels.</summary>
    internal void AddCancelHandler(EventHandler cancelled)
    {
        this.cancelButton.Click += cancelled;
    }
}
