using System;
using System.Windows.Threading;

namespace VideoOS.RemoteClient.UI.Common.WPF.Utils.Threading
{
    public static class DispatcherExtensions
    {
        /// <summary>
        /// Calls the action at once on the dispatcher's thread, else invokes it there.
        /// </summary>
        public static void InvokeOrCall(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.Invoke(action);
        }

        /// <summary>
        /// Calls the action at once on the dispatcher's thread, else queues it there.
        /// </summary>
        public static void BeginInvokeOrCall(this Dispatcher dispatcher, Action action)
        {
            if (dispatcher.CheckAccess())
                action();
            else
                dispatcher.BeginInvoke(action);
        }
    }
}
