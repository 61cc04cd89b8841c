namespace Zalnonor.SpatialManager.WinApp.Base
{
    using System;
    using System.Globalization;
    using System.Threading;
    using Zalnonor.Common;
    using Zalnonor.DotNetMap.Data.Providers;
    using Zalnonor.SpatialManager.Common;
    using Zalnonor.SpatialManager.Common.Utils;
    using Zalnonor.SpatialManager.DataSources;
    using Zalnonor.SpatialManager.Tasks;
    using Zalnonor.SpatialManager.WinApp.Properties;

    /// <summary>
    /// Encapsula toda la lógica necesaria para la ejecución no visual de uno o varios procesos.
    /// </summary>
    public class ConsoleTaskRunner
    {
        /// <summary>
        /// Representa el control del núcleo de la aplicación.
        /// </summary>
        private AppControl appControl = null;

        /// <summary>
        /// Representa si se ha cargado la aplicación satisfactoriamente.
        /// </summary>
        private bool appLoaded = false;

        /// <summary>
        /// Representa el nombre de la tarea que se está ejecutando.
        /// </summary>
        private string currentTaskName = null;

        /// <summary>
        /// Representa los parámetros de configuración de esta aplicación.
        /// </summary>
        private AppUserSettings settings;

        /// <summary>
        /// Inicializa una nueva instancia de la clase Zalnonor.SpatialManager.WinApp.Base.ConsoleTaskRunner.
        /// </summary>
        public ConsoleTaskRunner()
        {
            // Settings load in two steps before the language is set, so SetAppLanguage reads the
            // stored language rather than a default; reversing this order would leave the UI
            // culture unset.
            this.settings = new AppUserSettings();
            this.settings.Initialize();
            this.settings.Load();
            // Runs in the constructor, so the UI culture of the calling thread is fixed before
            // LoadApp raises any event or reads any resource text.
            this.SetAppLanguage();
        }

        /// <summary>
        /// Representa el evento que se lanza cuando se inicia la carga de la aplicación.
        /// </summary>
        public event EventHandler AppBeginLoading;

        /// <summary>
        /// Representa el evento que se lanza cuando se ha cargado la aplicación.
        /// </summary>
        public event EventHandler AppEndLoading;

        /// <summary>
        /// Representa el evento que se lanza cuando se ha cargado un componente de la aplicación.
        /// </summary>
        public event EventHandler AppModuleLoaded;

        /// <summary>
        /// Representa el evento que se lanza cuando se inicia la ejecución de una tarea.
        /// </summary>
        public event EventHandler<ConsoleTaskRunnerEventArgs> TaskBeginExecuting;

        /// <summary>
        /// Representa el evento que se lanza cuando se termina con éxito la ejecución de una tarea.
        /// </summary>
        public event EventHandler<ConsoleTaskRunnerEventArgs> TaskEndExecuting;

        /// <summary>
        /// Representa el evento que se lanza cuando falla la ejecución de una tarea.
        /// </summary>
        public event EventHandler<ConsoleTaskRunnerEventArgs> TaskExecutionFailed;

        /// <summary>
        /// Representa el evento que se lanza cuando durante la ejecución de una tarea se lanza una advertencia.
        /// </summary>
        public event EventHandler<ConsoleTaskRunnerEventArgs> TaskWarningThrown;

        /// <summary>
        /// Representa el mensaje que devuelve la tarea actual al ejecutarse. Se emplea para concatenar resultados.
        /// </summary>
        private string processedMessage = string.Empty;

        /// <summary>
        /// Carga la aplicación.
        /// </summary>
        public void LoadApp()
        {
            // The upgrade is loaded before the licence check, and the edition is checked only
            // after the licence passes; a valid licence of another edition still throws.
            LicenseGuard.LoadAppUpgrade();
            if (!LicenseGuard.IsLicensed())
            {
                throw LicenseGuard.CreateLicenseException();
            }

            // Console execution is limited to the professional edition; any other edition throws a
            // LicenseException with a localized message.
            if (LicenseGuard.GetCurrentEdition() != EditionEnum.Pro)
            {
                throw new LicenseException(Resources.strConsoleAvailableOnProEdition);
            }

            // Both fields are reset before loading, so a failed reload leaves appLoaded false and
            // RunTasks returns 0 instead of running against a half-built AppControl.
            LicenseGuard.LoadUpgradeByAppLicenseInfo();
            this.appLoaded = false;
            this.appControl = null;

            // Comienzo de carga
            this.OnAppBeginLoading(this, EventArgs.Empty);

            // retorna 0%
            this.OnAppModuleLoaded(this, EventArgs.Empty);

            // Obtiene un nuevo administrado de relaciones componente-proveedor
            Manager dataProviderManager = new Manager();
            // AppModuleLoaded fires once per stage: once before the first stage and seven more
            // times up to the data sources, eight calls in all. Listeners that turn this into a
            // percentage depend on that count, so adding or removing a stage changes every step.
            this.OnAppModuleLoaded(this, EventArgs.Empty);

            // Obtiene una nueva colección de fuentes de datos
            UserDataSourceCollection dataSourceCollection = new UserDataSourceCollection();
            this.OnAppModuleLoaded(this, EventArgs.Empty);

            // Obtiene una nueva colección de alias
            ShortcutCollection shortcutCollection = new ShortcutCollection();
            this.OnAppModuleLoaded(this, EventArgs.Empty);

            // Obtiene una nueva colección de tareas
            TaskCollection taskCollection = new TaskCollection();
            this.OnAppModuleLoaded(this, EventArgs.Empty);

            // Crea una instancia de control del núcleo de la aplicación
            this.appControl = new AppControl(this.settings, dataSourceCollection, dataProviderManager, shortcutCollection, taskCollection);
            // AppControl receives the empty collections created above; the Load calls that follow
            // fill them through it, so the control must exist before any of them runs.
            this.OnAppModuleLoaded(this, EventArgs.Empty);

            // Carga los alias
            this.appControl.LoadShortcuts();
            this.OnAppModuleLoaded(this, EventArgs.Empty);

            // Carga las fuentes de datos
            this.appControl.LoadUserDataSources();
            // LoadTasks raises no AppModuleLoaded of its own; AppEndLoading marks its completion.
            this.OnAppModuleLoaded(this, EventArgs.Empty);

            // Carga las tareas
            this.appControl.LoadTasks();

            // Fin de carga
            this.OnAppEndLoading(this, EventArgs.Empty);
            // Set only after every load step returns, so an exception anywhere in LoadApp leaves
            // the runner unusable by RunTasks.
            this.appLoaded = true;
        }

        /// <summary>
        /// Ejecuta las tareas cuyo nombre es igual al argumento especificado. 
        /// </summary>
        /// <param name="taskName">Nombre de la tarea que se desea ejecutar.</param>
        /// <returns>Cantidad de tareas encontradas con el nombre especificado.</returns>
        public int RunTasks(string taskName)
        {
            // The licence is checked again on every run, not only at load time, so a licence that
            // lapses after loading still stops execution.
            if (!LicenseGuard.IsLicensed())
            {
                throw LicenseGuard.CreateLicenseException();
            }

            // Si no se ha cargado la aplicación, no ejecuta la tarea
            if (!this.appLoaded)
            {
                // Returns 0 without an event, the same value as when no task matches, so a caller
                // cannot tell the two cases apart from the result.
                return 0;
            }

            // Busca todas las tareas que tienen el mismo nombre
            TaskCollection foundTasks = new TaskCollection();
            // With no task collection the empty collection stays, and the method returns 0.
            if (this.appControl.Tasks != null)
            {
                foundTasks = this.appControl.Tasks.FilterByName(taskName);
            }

            // Itera sobre todas las tareas encontradas y las ejecuta una por una
            if (foundTasks.Count > 0)
            {
                // The counter is 1-based because it is reported as TaskNumber; with three matches
                // the events carry 1/3, 2/3 and 3/3 while the collection is indexed at i - 1.
                for (int i = 1; i <= foundTasks.Count; i++)
                {
                    // Stored in a field because the step handlers receive only TaskStepEventArgs
                    // and read the task name from here.
                    this.currentTaskName = foundTasks[i - 1].Name;
                    // A task with no processing step reports no message of an earlier one.
                    this.processedMessage = string.Empty;

                    // Indica que se ha comenzado a ejecutar una tarea.
                    this.OnTaskBeginExecuting(
                        this,
                        new ConsoleTaskRunnerEventArgs(this.currentTaskName, i, foundTasks.Count, null));

                    // crea una clase que ejecuta la tarea seleccionada
                    TaskRunner taskRunner = new TaskRunner(this.appControl.CnnManager, foundTasks[i - 1]);
                    // Handlers are attached per runner and detached in finally, so a runner that
                    // throws does not keep a reference to this instance.
                    taskRunner.StepEndedWithWarning += this.TaskRunner_StepEndedWithWarning;
                    taskRunner.StepEnded += this.TaskRunner_StepEnded;
                    // Any exception from one task is reported through TaskExecutionFailed and the
                    // loop moves on to the next matching task; one failure never stops the rest.
                    try
                    {
                        // Ejecuta la tarea seleccionada
                        if (taskRunner.ExternalExecute())
                        {
                            // Indica que se ha terminado de forma correcta la ejecución de la tarea
                            this.OnTaskEndExecuting(
                                this,
                                new ConsoleTaskRunnerEventArgs(
                                this.currentTaskName, 
                                i, 
                                foundTasks.Count, 
                                null, 
                                this.processedMessage));
                        }
                        else
                        {
                            // Indica que falló la ejecución de la tarea
                            this.OnTaskExecutionFailed(
                                this,
                                new ConsoleTaskRunnerEventArgs(this.currentTaskName, i, foundTasks.Count, null));
                        }
                    }
                    catch (Exception error)
                    {
                        // Indica que falló la ejecución de la tarea
                        this.OnTaskExecutionFailed(
                            this,
                            new ConsoleTaskRunnerEventArgs(this.currentTaskName, i, foundTasks.Count, error));
                    }
                    finally
                    {
                        // Detaching in finally runs on success, on a false result and on an
                        // exception alike.
                        taskRunner.StepEndedWithWarning -= this.TaskRunner_StepEndedWithWarning;
                        taskRunner.StepEnded -= this.TaskRunner_StepEnded;
                    }
                }
            }

            // Returns the number of matching tasks, not the number that succeeded.
            return foundTasks.Count;
        }

        /// <summary>
        /// Asigna el idioma de la interfaz deusuario con esta aplicación.
        /// </summary>
        private void SetAppLanguage()
        {
            string languageCode = this.settings.Language;
            // A null language is replaced by an empty code before the lookup; if no culture is
            // found, the thread's current UI culture is left as it is.
            if (languageCode == null)
            {
                languageCode = string.Empty;
            }

            Language language = Language.GetUICulture(languageCode);
            if (language != null)
            {
                // Only CurrentUICulture changes, so resource text is localized while number and
                // date formatting keep CurrentCulture.
                Thread.CurrentThread.CurrentUICulture = new CultureInfo(language.CultureCode);
            }
        }

        /// <summary>
        /// Método privado que se ejecuta cada vez que se comienza a cargar la aplicación, y lanza el evento AppBeginLoading si
        /// este tiene seleccionado algún método.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void OnAppBeginLoading(object sender, EventArgs e)
        {
            // The null check avoids a NullReferenceException when no listener is attached. The
            // other On* methods follow the same pattern.
            if (this.AppBeginLoading != null)
            {
                this.AppBeginLoading(sender, e);
            }
        }

        /// <summary>
        /// Método privado que se ejecuta cada vez que se termina de cargar la aplicación, y lanza el evento AppEndLoading si
        /// este tiene seleccionado algún método.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void OnAppEndLoading(object sender, EventArgs e)
        {
            if (this.AppEndLoading != null)
            {
                this.AppEndLoading(sender, e);
            }
        }

        /// <summary>
        /// Método privado que se ejecuta cada vez que se carga un componente de la aplicación, y lanza el evento AppModuleLoaded
        /// si este tiene seleccionado algún método.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void OnAppModuleLoaded(object sender, EventArgs e)
        {
            if (this.AppModuleLoaded != null)
            {
                this.AppModuleLoaded(sender, e);
            }
        }

        /// <summary>
        /// Método privado que se ejecuta cada vez que se comienza a ejecutar una tarea, y lanza el evento TaskBeginExecuting
        /// si este tiene seleccionado algún método.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void OnTaskBeginExecuting(object sender, ConsoleTaskRunnerEventArgs e)
        {
            if (this.TaskBeginExecuting != null)
            {
                this.TaskBeginExecuting(sender, e);
            }
        }

        /// <summary>
        /// Método privado que se ejecuta cada vez que se termina exitosamente una tarea, y lanza el evento TaskEndExecuting
        /// si este tiene seleccionado algún método.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void OnTaskEndExecuting(object sender, ConsoleTaskRunnerEventArgs e)
        {
            if (this.TaskEndExecuting != null)
            {
                this.TaskEndExecuting(sender, e);
            }
        }

        /// <summary>
        /// Método privado que se ejecuta cada vez que falla la ejecución de una tarea, y lanza el evento TaskExecutionFailed
        /// si este tiene seleccionado algún método.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void OnTaskExecutionFailed(object sender, ConsoleTaskRunnerEventArgs e)
        {
            if (this.TaskExecutionFailed != null)
            {
                this.TaskExecutionFailed(sender, e);
            }
        }

        /// <summary>
        /// Método privado que se ejecuta cada vez que advierte sobre la ejecución de una tarea, y lanza el evento
        /// TaskWarningThrown si este tiene seleccionado algún método.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void OnTaskWarningThrown(object sender, ConsoleTaskRunnerEventArgs e)
        {
            if (this.TaskWarningThrown != null)
            {
                this.TaskWarningThrown(sender, e);
            }
        }

        /// <summary>
        /// Se produce cuando se termina una operación dentro de una tarea con una advertencia.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void TaskRunner_StepEndedWithWarning(object sender, TaskStepEventArgs e)
        {
            // Warnings carry only the task name and message; TaskNumber and TotalTasks stay 0
            // because this constructor does not set them.
            this.OnTaskWarningThrown(sender, new ConsoleTaskRunnerEventArgs(this.currentTaskName, e.Message));
        }

        /// <summary>
        /// Se produce cuando se termina una operación dentro de una tarea.
        /// </summary>
        /// <param name="sender">Referencia al objeto que envía el evento.</param>
        /// <param name="e">Parámetro con información sobre el evento.</param>
        private void TaskRunner_StepEnded(object sender, TaskStepEventArgs e)
        {
            // Se produce en el momento en que se ha terminado de procesar todos los elementos del área de trabajo.
            if (e.StepName == Resources.strProcessingElements)
            {
                // Only the step whose name equals the localized processing-elements string updates
                // the message, so the comparison depends on the current UI culture. The field is
                // never cleared between tasks, so a task without that step reports the previous
                // task's message on success.
                this.processedMessage = e.Message;
            }
        }
    }
}
