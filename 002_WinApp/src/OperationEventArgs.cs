/*
 * Reports an operation's outcome to handlers: a success flag, source, target, message and details
 * fixed by the constructor, plus a cancel flag that handlers may set.
 */
using System;

public sealed class OperationEventArgs : EventArgs
{
    private bool succeeded;

    private bool cancelled;

    /// <summary>
    /// These empty-string defaults are always replaced by the constructor, which stores whatever it
    /// is given, null included.
    /// </summary>
    private string message = string.Empty;

    private string details = string.Empty;

    private string source = string.Empty;

    private string target = string.Empty;

    internal OperationEventArgs(bool succeeded, string source, string target, string message, string details)
    {
        this.succeeded = succeeded;
        this.source = source;
        this.target = target;
        this.message = message;
        this.details = details;
    }

    internal bool Succeeded()
    {
        return this.succeeded;
    }

    internal bool Cancelled()
    {
        return this.cancelled;
    }

    /// <summary>
    /// Only a succeeded operation can be marked cancelled; on a failed one the call is ignored and
    /// Cancelled stays false.
    /// </summary>
    internal void SetCancelled(bool value)
    {
        if (this.succeeded)
        {
            this.cancelled = value;
        }
    }

    internal string Message()
    {
        return this.message;
    }

    internal string Details()
    {
        return this.details;
    }

    internal string Source()
    {
        return this.source;
    }

    internal string Target()
    {
        return this.target;
    }
}
