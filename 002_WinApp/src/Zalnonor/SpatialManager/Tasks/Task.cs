namespace Zalnonor.SpatialManager.Tasks
{
    using System;

    /// <summary>
    /// A saved task: it copies the features of a source feature class into a target one.
    /// </summary>
    public class Task
    {
        public Task()
        {
            this.Id = Guid.NewGuid();
            this.Source = new TaskDataReference();
            this.Target = new TaskDataReference();
        }

        public Guid Id { get; set; }

        public string Name { get; set; }

        public TaskDataReference Source { get; set; }

        public TaskDataReference Target { get; set; }
    }
}
