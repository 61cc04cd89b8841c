using System;

/// <summary>
/// The paths of the files dropped on the map view; null when the drop held no file list.
/// </summary>
public sealed class FileDropEventArgs : EventArgs
{
    private string[] files;

    internal FileDropEventArgs(string[] files)
    {
        this.files = files;
    }

    internal string[] GetFiles()
    {
        return this.files;
    }
}
