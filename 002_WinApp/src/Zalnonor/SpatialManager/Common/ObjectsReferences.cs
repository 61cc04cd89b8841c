/*
 * Holds the shared data sources, provider manager, shortcuts and tasks in one object, so they can
 * be handed around together. The references are fixed at construction and only exposed through
 * getters.
 */
namespace Zalnonor.SpatialManager.Common
{
    using Zalnonor.DotNetMap.Data.Providers;
    using Zalnonor.SpatialManager.DataSources;
    using Zalnonor.SpatialManager.Tasks;

    /// <summary>
    /// The objects the program shares: the user data sources, the provider manager, the shortcuts
    /// and the tasks.
    /// </summary>
    public class ObjectsReferences
    {
        private readonly UserDataSourceCollection dataSources;
        private readonly Manager cnnManager;
        private readonly ShortcutCollection shortCuts;
        private readonly TaskCollection tasks;

        public ObjectsReferences(UserDataSourceCollection dataSources, Manager cnnManager, ShortcutCollection shortCuts, TaskCollection tasks)
        {
            this.dataSources = dataSources;
            this.cnnManager = cnnManager;
            this.shortCuts = shortCuts;
            this.tasks = tasks;
            // The data sources are given the provider manager here, so they and this object share
            // the same Manager. A null collection is kept as null, and only this step is skipped.
            if (dataSources != null)
            {
                dataSources.ProviderManager = cnnManager;
            }
        }

        public UserDataSourceCollection DataSources
        {
            get { return this.dataSources; }
        }

        public Manager CnnManager
        {
            get { return this.cnnManager; }
        }

        public ShortcutCollection ShortCuts
        {
            get { return this.shortCuts; }
        }

        public TaskCollection Tasks
        {
            get { return this.tasks; }
        }
    }
}
