using System;
using Zalnonor.Common;
using Zalnonor.SpatialManager.WinApp.Base;

/// <summary>
/// The program's command-line entry for saved tasks: loads the program behind its licence check and
/// runs, with no window, the saved tasks of the name given as the first argument. The exit status is
/// the number of tasks run.
/// </summary>
internal static class TaskConsole
{
    internal static int Main(string[] args)
    {
        ConsoleTaskRunner runner = new ConsoleTaskRunner();
        runner.TaskBeginExecuting += (sender, e) => Console.WriteLine(e.TaskName + " " + e.TaskNumber + "/" + e.TotalTasks);
        runner.TaskEndExecuting += (sender, e) => Console.WriteLine(e.TaskName + ": " + e.Message);
        runner.TaskWarningThrown += (sender, e) => Console.WriteLine(e.TaskName + ": " + e.Message);
        runner.TaskExecutionFailed += (sender, e) => Console.Error.WriteLine(e.TaskName + ": " + (e.Exception != null ? e.Exception.Message : e.Message));
        try
        {
            runner.LoadApp();
        }
        catch (LicenseException error)
        {
            Console.Error.WriteLine(error.Message);
            return 0;
        }
        return runner.RunTasks(args.Length > 0 ? args[0] : string.Empty);
    }
}
