/*
 * Shows a task collection in a list box that is rebuilt whenever the collection reports an added,
 * removed or renamed task. Pressing the toolbar button or double-clicking an item runs the
 * selected task through a TaskRunner, which gets the ProviderManager. A run's outcome is the
 * message of the last step that ended, or the exception text if the run threw. That outcome is
 * shown in the bottom label and raised through TaskEnded.
 */
namespace Zalnonor.SpatialManager.Tasks.UI.Controls
{
    using System;
    using System.Windows.Forms;
    using Zalnonor.Common.Objects;
    using Zalnonor.DotNetMap.Data.Providers;
    using Zalnonor.SpatialManager.WinApp.Properties;

    /// <summary>
    /// The list of the saved tasks; the chosen one runs on demand and its end is shown below the
    /// list and reported by <see cref="TaskEnded"/>.
    /// </summary>
    public class TaskManager : UserControl
    {
        private readonly ListBox list = new ListBox();
        private readonly ToolStrip toolStrip = new ToolStrip();
        private readonly ToolStripButton runButton;
        private readonly Label statusLabel = new Label();
        private TaskCollection tasks;

        public TaskManager()
        {
            this.list.Dock = DockStyle.Fill;
            this.list.IntegralHeight = false;
            // The list holds Task objects themselves and displays their Name property.
            this.list.DisplayMember = "Name";
            // The run button is enabled only while an item is selected. RunSelectedTask also
            // checks for a selection, because a double-click can reach it directly.
            this.list.SelectedIndexChanged += (sender, e) => this.runButton.Enabled = this.list.SelectedItem != null;
            this.list.DoubleClick += (sender, e) => this.RunSelectedTask();
            this.runButton = new ToolStripButton(null, Resources.RunTask, (sender, e) => this.RunSelectedTask());
            this.runButton.DisplayStyle = ToolStripItemDisplayStyle.Image;
            this.runButton.Enabled = false;
            this.toolStrip.Items.Add(this.runButton);
            this.toolStrip.Dock = DockStyle.Top;
            this.statusLabel.Dock = DockStyle.Bottom;
            this.statusLabel.AutoEllipsis = true;
            // Docked controls are laid out in reverse order of adding. The toolbar, added last,
            // claims the top first, then the label takes the bottom, and the list fills the rest.
            this.Controls.Add(this.list);
            this.Controls.Add(this.statusLabel);
            this.Controls.Add(this.toolStrip);
        }

        /// <summary>A task ended: its name and the message it ended with.</summary>
        public event EventHandler<TaskStepEventArgs> TaskEnded;

        public Manager ProviderManager { get; set; }

        public TaskCollection Tasks
        {
            get { return this.tasks; }
            set
            {
                if (this.tasks != null)
                {
                    this.tasks.ItemAdded -= this.OnTasksChanged;
                    this.tasks.ItemRemoved -= this.OnTasksChanged;
                    this.tasks.ItemRenamed -= this.OnTasksChanged;
                }
                this.tasks = value;
                if (this.tasks != null)
                {
                    this.tasks.ItemAdded += this.OnTasksChanged;
                    this.tasks.ItemRemoved += this.OnTasksChanged;
                    this.tasks.ItemRenamed += this.OnTasksChanged;
                }
                // This is called directly so the list shows the new collection at once, or empties
                // when value is null.
                this.OnTasksChanged(this, EventArgs.Empty);
            }
        }

        /// <summary>
        /// Runs the chosen task through a TaskRunner: the message of its last step, or of the
        /// failure, is shown and reported.
        /// </summary>
        private void RunSelectedTask()
        {
            Task task = this.list.SelectedItem as Task;
            if (task == null)
            {
                return;
            }
            // This message is kept only if no step ends and nothing throws.
            string message = Resources.strCantConnectToTheDatasource;
            TaskRunner runner = new TaskRunner(this.ProviderManager, task);
            // Each ended step overwrites message, so only the last one is kept. A warning goes
            // straight to the label but is replaced by the final message once the run returns.
            runner.StepEnded += (sender, e) => message = e.Message;
            runner.StepEndedWithWarning += (sender, e) => this.statusLabel.Text = e.Message;
            this.Cursor = Cursors.WaitCursor;
            try
            {
                runner.ExternalExecute();
            }
            catch (Exception exception)
            {
                // A failure replaces any step message. The exception is not rethrown, so the label
                // update and TaskEnded happen on both paths.
                message = exception.Message;
            }
            finally
            {
                this.Cursor = Cursors.Default;
            }
            this.statusLabel.Text = message;
            this.TaskEnded?.Invoke(this, new TaskStepEventArgs(task.Name, message));
        }

        private void OnTasksChanged(object sender, EventArgs e)
        {
            // The list is rebuilt in the collection's order, and the earlier selection is not
            // restored.
            this.list.Items.Clear();
            if (this.tasks != null)
            {
                foreach (Task task in this.tasks)
                {
                    this.list.Items.Add(task);
                }
            }
        }
    }
}
