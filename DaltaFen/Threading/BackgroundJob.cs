namespace DaltaFen.Threading
{
    /// <summary>
    /// Simple unit of work to let you process data on another thread.
    /// </summary>
    public abstract class BackgroundJob
    {
        public event System.Action OnComplete;

        public bool Cancelled { get; private set; } = false;

        /// <summary>
        /// Do the processing here.
        /// </summary>
        public abstract void ProcessJob();

        /// <summary>
        /// Only sets the flag; ProcessJob has to check Cancelled itself.
        /// </summary>
        public void CancelJob()
        {
            Cancelled = true;
        }

        /// <summary>
        /// OnComplete runs on the same worker thread after ProcessJob and is skipped if ProcessJob
        /// throws.
        /// </summary>
        public void Process()
        {
            ProcessJob();
            if (OnComplete != null)
                OnComplete();
        }
    }
}
