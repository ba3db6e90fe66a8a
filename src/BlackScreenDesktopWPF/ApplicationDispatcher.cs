/*
 * Runs actions on the WPF application's UI thread: Invoke waits for the action to finish, and
 * BeginInvoke queues it at Normal priority.
 */
using Common;
using System.Windows;
using System.Windows.Threading;

namespace BlackScreenDesktopWPF
{
    public class ApplicationDispatcher : IDispatcher
    {
        public void Invoke(System.Action proc)
        {
            Application.Current.Dispatcher.Invoke(proc);
        }

        public void BeginInvoke(System.Action proc)
        {
            Application.Current.Dispatcher.BeginInvoke(DispatcherPriority.Normal, proc);
        }
    }
}
