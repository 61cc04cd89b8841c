// Stand-in for the vendor's common library (Zalnonor.Common): dialog that chooses a file to write.
using System.IO;
using System.Windows.Forms;

namespace Zalnonor.Common
{
    /// <summary>
    /// A save-file dialog for an owner window: filter, start folder and proposed name are given on
    /// creation and applied by <see cref="Initialize"/>.
    /// </summary>
    public sealed class FileExportDialog
    {
        private readonly IWin32Window owner;
        private readonly SaveFileDialog dialog = new SaveFileDialog();
        private readonly string initialDirectory;
        private readonly string fileName;

        private FileExportDialog(IWin32Window owner, bool overwritePrompt, bool addExtension, string filter, string initialDirectory, string fileName, string title)
        {
            this.owner = owner;
            this.dialog.OverwritePrompt = overwritePrompt;
            this.dialog.AddExtension = addExtension;
            this.dialog.Filter = filter ?? string.Empty;
            if (title != null)
            {
                this.dialog.Title = title;
            }
            this.initialDirectory = initialDirectory;
            this.fileName = fileName;
        }

        public object Tag { get; set; }

        public static FileExportDialog Create(IWin32Window owner, bool overwritePrompt, bool addExtension, string filter, string initialDirectory, string fileName, string title)
        {
            return new FileExportDialog(owner, overwritePrompt, addExtension, filter, initialDirectory, fileName, title);
        }

        /// <summary>
        /// Starts the dialog in the given folder when it exists and proposes the given name (only
        /// its file part).
        /// </summary>
        public void Initialize()
        {
            if (!string.IsNullOrEmpty(this.initialDirectory) && Directory.Exists(this.initialDirectory))
            {
                this.dialog.InitialDirectory = this.initialDirectory;
            }
            this.dialog.FileName = string.IsNullOrEmpty(this.fileName) ? string.Empty : Path.GetFileName(this.fileName);
        }

        public DialogResult ShowDialog()
        {
            return this.dialog.ShowDialog(this.owner);
        }

        public string GetFileName()
        {
            return this.dialog.FileName;
        }
    }
}
