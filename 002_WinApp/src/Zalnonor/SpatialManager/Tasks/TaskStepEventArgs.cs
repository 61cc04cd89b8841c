namespace Zalnonor.SpatialManager.Tasks
{
    using System;

    /// <summary>
    /// A step of a running task: its name and the message it ended with.
    /// </summary>
    public class TaskStepEventArgs : EventArgs
    {
        public TaskStepEventArgs(string stepName, string message)
        {
            this.StepName = stepName;
            this.Message = message;
        }

        public string StepName { get; private set; }

        public string Message { get; private set; }
    }
}
