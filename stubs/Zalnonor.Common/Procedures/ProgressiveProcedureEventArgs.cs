// Stand-in for the vendor's common library (Zalnonor.Common): progress of a long procedure.
using System;

namespace Zalnonor.Common.Procedures
{
    /// <summary>
    /// State of a procedure that reports progress: a title, a message, whether a progress bar
    /// applies, and its minimum, maximum and current value. A listener sets <see cref="Canceled"/>
    /// to ask the procedure to stop.
    /// </summary>
    public class ProgressiveProcedureInfo
    {
        public ProgressiveProcedureInfo(string title, string message, bool showProgress, int minimum, int maximum, int value)
        {
            this.Title = title;
            this.Message = message;
            this.ShowProgress = showProgress;
            this.Minimum = minimum;
            this.Maximum = maximum;
            this.Value = value;
        }

        public string Title { get; private set; }

        public string Message { get; private set; }

        public bool ShowProgress { get; private set; }

        public int Minimum { get; private set; }

        public int Maximum { get; private set; }

        public int Value { get; private set; }

        public bool Canceled { get; set; }
    }

    public class ProgressiveProcedureEventArgs : EventArgs
    {
        public ProgressiveProcedureEventArgs(ProgressiveProcedureInfo procedureProgress)
        {
            this.ProcedureProgress = procedureProgress;
        }

        public ProgressiveProcedureInfo ProcedureProgress { get; private set; }
    }
}
