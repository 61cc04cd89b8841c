// Stand-in for the vendor's common library (Zalnonor.Common): a file given to the data providers.
using System.IO;

namespace Zalnonor.Common
{
    /// <summary>
    /// A file named by its path, as the connection manager opens it.
    /// </summary>
    public class FileAdapter
    {
        public FileAdapter(string path)
        {
            this.FullName = Path.GetFullPath(path);
        }

        public string FullName { get; private set; }

        public string Name
        {
            get { return Path.GetFileName(this.FullName); }
        }

        /// <summary>The path of the folder holding the file.</summary>
        public string Directory
        {
            get { return Path.GetDirectoryName(this.FullName); }
        }
    }
}
