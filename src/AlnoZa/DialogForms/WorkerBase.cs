using System;
using System.ComponentModel;
using AlnoZa.Utils;

namespace AlnoZa.DialogForms
{
    /// <summary>
    /// A long job run on a BackgroundWorker that reports to a progress display (IProgress). The
    /// derived worker does its work in bgw_DoWork, which receives the worker itself as sender;
    /// Complete is raised when the work has ended, after a cancel too.
    /// </summary>
    public abstract class WorkerBase
    {
        protected ILogWriter Log;
        protected BackgroundWorker bgw;
        protected IProgress iprogress;
        /// <summary>Set by Cancel; the work checks it and stops.</summary>
        protected volatile bool cancelled;

        public event EventHandler<RunWorkerCompletedEventArgs> Complete;

        /// <summary>Creates the BackgroundWorker; its work and completion are reported with owner as sender.</summary>
        protected void InitializeWorker(WorkerBase owner)
        {
            bgw = new BackgroundWorker();
            bgw.DoWork += (sender, e) => owner.bgw_DoWork(owner, e);
            bgw.RunWorkerCompleted += (sender, e) =>
            {
                EventHandler<RunWorkerCompletedEventArgs> complete = owner.Complete;
                if (complete != null)
                    complete(owner, e);
            };
        }

        protected abstract void bgw_DoWork(object sender, DoWorkEventArgs e);

        public virtual void SetIProgress(IProgress progress)
        {
            iprogress = progress;
        }

        public virtual void Cancel()
        {
            cancelled = true;
            bgw.CancelAsync();
        }
    }
}
