namespace Zalnonor.SpatialManager.Tasks
{
    using Zalnonor.Common.Objects;
    using Zalnonor.SpatialManager.Common;
    using Zalnonor.SpatialManager.DataSources;

    /// <summary>
    /// The saved tasks, kept in an XML file of the user folder.
    /// </summary>
    public class TaskCollection : ElementCollection<Task>
    {
        /// <summary>
        /// Replaces the items with those of the file, without raising item events, and resolves
        /// their sources and targets against the given data sources and shortcuts.
        /// </summary>
        public void LoadFromFile(string folder, string fileName, UserDataSourceCollection dataSources, ShortcutCollection shortcuts)
        {
            this.Items.Clear();
            foreach (Task task in XmlFileStore.Read<Task>(folder, fileName))
            {
                task.Source.Resolve(dataSources, shortcuts);
                task.Target.Resolve(dataSources, shortcuts);
                this.Items.Add(task);
            }
        }

        public void SaveToFile(string folder, string fileName, bool overwrite)
        {
            XmlFileStore.Write(folder, fileName, this, overwrite);
        }

        /// <summary>
        /// A new collection of the tasks with this name, in their order.
        /// </summary>
        public TaskCollection FilterByName(string name)
        {
            TaskCollection found = new TaskCollection();
            foreach (Task task in this)
            {
                if (task.Name == name)
                {
                    found.Items.Add(task);
                }
            }
            return found;
        }
    }
}
