namespace Zalnonor.SpatialManager.Common
{
    using System.Collections.Generic;
    using System.IO;
    using System.Xml.Serialization;

    /// <summary>
    /// Reads and writes a list of items as an XML file in a folder.
    /// </summary>
    internal static class XmlFileStore
    {
        internal static List<T> Read<T>(string folder, string fileName)
        {
            using (FileStream stream = File.OpenRead(Path.Combine(folder, fileName)))
            {
                return (List<T>)new XmlSerializer(typeof(List<T>)).Deserialize(stream);
            }
        }

        /// <summary>
        /// Writes the items; an existing file is replaced only when overwrite is set, else an
        /// IOException is thrown.
        /// </summary>
        internal static void Write<T>(string folder, string fileName, IEnumerable<T> items, bool overwrite)
        {
            Directory.CreateDirectory(folder);
            using (FileStream stream = new FileStream(Path.Combine(folder, fileName), overwrite ? FileMode.Create : FileMode.CreateNew))
            {
                new XmlSerializer(typeof(List<T>)).Serialize(stream, new List<T>(items));
            }
        }
    }
}
