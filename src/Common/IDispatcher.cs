using System;

namespace Common
{
    /// <summary>
    /// Runs work on the UI thread.
    /// </summary>
    public interface IDispatcher
    {
        void Invoke(Action proc);
        void BeginInvoke(Action proc);
    }
}
