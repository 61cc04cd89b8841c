namespace Zalnonor.SpatialManager.WinApp.Base
{
    using System;

    /// <summary>
    /// Información referente a un evento de la ejecución no visual de tareas.
    /// </summary>
    public class ConsoleTaskRunnerEventArgs : EventArgs
    {
        /// <summary>
        /// Representa una excepción lanzada.
        /// </summary>
        private Exception exception;

        /// <summary>
        /// Representa un mensaje personalizado sobre el evento desencadenado.
        /// </summary>
        private string message;

        /// <summary>
        /// Representa el nombre de la tarea que se está ejecutando.
        /// </summary>
        private string taskName;

        /// <summary>
        /// Representa el número de la tarea actual.
        /// Es el número interior en la colección de tareas a ejecutar.
        /// </summary>
        private int taskNumber;

        /// <summary>
        /// Representa la cantidad total de tareas que hay en la colección.
        /// </summary>
        private int totalTasks;

        /// <summary>
        /// Inicializa una nueva instancia de la clase Zalnonor.SpatialManager.WinApp.Base.ConsoleTaskRunnerEventArgs, y establece el nombre
        /// y el número de información relativa a una tarea.
        /// </summary>
        /// <param name="taskName">Nombre de la tarea que se refiere la información.</param>
        /// <param name="taskNumber">Número de la tarea actual. Es el número interior en la colección de tareas a ejecutar.</param>
        /// <param name="totalTasks">Cantidad total de tareas que hay en la colección.</param>
        /// <param name="exception">Excepción lanzada.</param>
        /// <param name="message">Mensaje personalizado sobre el evento desencadenado.</param>
        public ConsoleTaskRunnerEventArgs(
            string taskName,
            int taskNumber,
            int totalTasks,
            Exception exception,
            string message)
            : this(taskName, taskNumber, totalTasks, exception)
        {
            // Chains to the four-argument constructor first and then adds the message.
            this.message = message;
        }

        /// <summary>
        /// Inicializa una nueva instancia de la clase Zalnonor.SpatialManager.WinApp.Base.ConsoleTaskRunnerEventArgs, y establece el nombre
        /// y el número de información relativa a una tarea.
        /// </summary>
        /// <param name="taskName">Nombre de la tarea que se refiere la información.</param>
        /// <param name="taskNumber">Número de la tarea actual. Es el número interior en la colección de tareas a ejecutar.</param>
        /// <param name="totalTasks">Cantidad total de tareas que hay en la colección.</param>
        /// <param name="exception">Excepción lanzada.</param>
        public ConsoleTaskRunnerEventArgs(string taskName, int taskNumber, int totalTasks, Exception exception)
        {
            // This constructor leaves message null; events built with it carry no text.
            this.taskName = taskName;
            this.taskNumber = taskNumber;
            this.totalTasks = totalTasks;
            this.exception = exception;
        }

        /// <summary>
        /// Inicializa una nueva instancia de la clase Zalnonor.SpatialManager.WinApp.Base.ConsoleTaskRunnerEventArgs, y establece el nombre
        /// y el número de información relativa a una tarea.
        /// </summary>
        /// <param name="taskName">Nombre de la tarea que se refiere la información.</param>
        /// <param name="message">Mensaje personalizado sobre el evento desencadenado.</param>
        public ConsoleTaskRunnerEventArgs(string taskName, string message)
        {
            // For step warnings: exception stays null and TaskNumber and TotalTasks stay 0, so
            // listeners must not read position from these events.
            this.taskName = taskName;
            this.message = message;
        }

        /// <summary>
        /// Obtiene la excepción lanzada.
        /// </summary>
        public Exception Exception
        {
            get 
            {
                // Null unless the task threw. A task whose run returned false also raises
                // TaskExecutionFailed with a null exception.
                return this.exception;
            }
        }

        /// <summary>
        /// Obtiene o establece un mensaje personalizado sobre el evento desencadenado.
        /// </summary>
        public string Message
        {
            get 
            {
                return this.message;
            }

            // Message is the only settable member, so a listener can change the text seen by
            // listeners called after it on the same event.
            set
            {
                this.message = value;
            }
        }

        /// <summary>
        /// Obtiene el nombre de la tarea que se está ejecutando.
        /// </summary>
        public string TaskName
        {
            get 
            {
                return this.taskName;
            }
        }

        /// <summary>
        /// Obtiene el número de la tarea actual.
        /// Es el número interior en la colección de tareas a ejecutar.
        /// </summary>
        public int TaskNumber
        {
            get 
            {
                // A 1-based position among the tasks that share the requested name, never an index
                // into the whole task collection.
                return this.taskNumber;
            }
        }

        /// <summary>
        /// Obtiene la cantidad total de tareas que hay en la colección.
        /// </summary>
        public int TotalTasks
        {
            get 
            {
                // The number of tasks matching the requested name, the same value RunTasks
                // returns.
                return this.totalTasks;
            }
        }
    }
}
