namespace Zalnonor.SpatialManager.DataSources
{
    using System;
    using Zalnonor.Common.Objects;
    using Zalnonor.SpatialManager.Common;

    /// <summary>
    /// The user's shortcuts, kept in an XML file of the user folder.
    /// </summary>
    public class ShortcutCollection : ElementCollection<Shortcut>
    {
        /// <summary>The shortcut with this id, or null.</summary>
        public Shortcut this[Guid id]
        {
            get
            {
                foreach (Shortcut shortcut in this)
                {
                    if (shortcut.Id == id)
                    {
                        return shortcut;
                    }
                }
                return null;
            }
        }

        /// <summary>The shortcut with this name, or null.</summary>
        public Shortcut this[string name]
        {
            get
            {
                foreach (Shortcut shortcut in this)
                {
                    if (shortcut.Name == name)
                    {
                        return shortcut;
                    }
                }
                return null;
            }
        }

        /// <summary>
        /// Replaces the items with those of the file, without raising item events.
        /// </summary>
        public void LoadFromFile(string folder, string fileName)
        {
            this.Items.Clear();
            foreach (Shortcut shortcut in XmlFileStore.Read<Shortcut>(folder, fileName))
            {
                this.Items.Add(shortcut);
            }
        }

        public void SaveToFile(string folder, string fileName, bool overwrite)
        {
            XmlFileStore.Write(folder, fileName, this, overwrite);
        }
    }
}
