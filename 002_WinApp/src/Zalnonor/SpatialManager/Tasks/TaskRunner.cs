namespace Zalnonor.SpatialManager.Tasks
{
    using System;
    using System.Globalization;
    using System.IO;
    using Zalnonor.DotNetMap.Data.Features;
    using Zalnonor.DotNetMap.Data.Providers;
    using Zalnonor.SpatialManager.WinApp.Properties;

    /// <summary>
    /// Runs a saved task: the features of its source feature class are added to its target one,
    /// through connections made by the provider manager.
    /// </summary>
    public class TaskRunner
    {
        private readonly Manager manager;
        private readonly Task task;

        public TaskRunner(Manager manager, Task task)
        {
            this.manager = manager;
            this.task = task;
        }

        public event EventHandler<TaskStepEventArgs> StepEnded;

        public event EventHandler<TaskStepEventArgs> StepEndedWithWarning;

        /// <summary>
        /// Runs the task without a window. False when its source or target can't be reached;
        /// errors while reading or writing the features are thrown.
        /// </summary>
        public bool ExternalExecute()
        {
            Connection source = this.CreateConnection(this.task.Source, ConnectionMode.ReadOnly);
            Connection target = this.CreateConnection(this.task.Target, ConnectionMode.ReadWrite);
            if (source == null || target == null)
            {
                return false;
            }
            using (source)
            using (target)
            {
                FeatureTable features = new FeatureTable();
                FeatureTableAdapter sourceAdapter = source.CreateFeatureTableAdapter(this.task.Source.SchemaName, this.task.Source.FeatureClassName);
                sourceAdapter.WarningExceptionThrown += this.OnWarningExceptionThrown;
                sourceAdapter.Fill(features);

                FeatureTable result = new FeatureTable();
                FeatureTableAdapter targetAdapter = target.CreateFeatureTableAdapter(this.task.Target.SchemaName, this.task.Target.FeatureClassName);
                targetAdapter.WarningExceptionThrown += this.OnWarningExceptionThrown;
                FileSystemConnection targetFile = target as FileSystemConnection;
                // A target file that is not there yet is created by the update.
                if (targetFile == null || File.Exists(targetFile.ConnectionFileName))
                {
                    targetAdapter.Fill(result);
                }
                foreach (Feature feature in features)
                {
                    result.Add(feature, FieldProccessingMode.Merge);
                }
                targetAdapter.Update(result);
                this.StepEnded?.Invoke(this, new TaskStepEventArgs(Resources.strProcessingElements, features.Count.ToString(CultureInfo.CurrentCulture)));
            }
            return true;
        }

        private Connection CreateConnection(TaskDataReference reference, ConnectionMode mode)
        {
            string connectionString = reference.GetConnectionString();
            return string.IsNullOrEmpty(connectionString) ? null : this.manager.CreateConnection(connectionString, mode);
        }

        private void OnWarningExceptionThrown(object sender, WarningExceptionThrownEventArgs e)
        {
            this.StepEndedWithWarning?.Invoke(this, new TaskStepEventArgs(Resources.strProcessingElements, e.Exception.Message));
        }
    }
}
