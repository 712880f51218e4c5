/*
 * Subclasses supply Interval and DoWork and call StartThread. Run does the work at once, then
 * waits on the shutdown event for Interval. SignalShutdown therefore ends the wait early, and the
 * loop stops after the current DoWork finishes.
 */
using System;
using System.Threading;

using PellaRio;

namespace DRAVEVEXOmniSvrCore
{
    /// <summary>A background thread that does its work at start and then at each interval, until SignalShutdown.</summary>
    public abstract class BackgroundWorkThread
    {
        readonly ManualResetEvent _Shutdown = new ManualResetEvent(false);

        protected abstract TimeSpan Interval { get; }

        protected abstract void DoWork();

        protected void StartThread()
        {
            Thread t = new Thread(Run);
            // A background thread does not keep the process alive when the application ends.
            t.IsBackground = true;
            t.Start();
        }

        public void SignalShutdown()
        {
            _Shutdown.Set();
        }

        void Run()
        {
            do
            {
                try
                {
                    DoWork();
                }
                catch (Exception ex)
                {
                    // The error is logged and swallowed so that one failed pass does not end the
                    // loop.
                    ErrorLogging.ErrorReport("", ex);
                }
            }
            while (false == _Shutdown.WaitOne(Interval));
        }
    }
}
