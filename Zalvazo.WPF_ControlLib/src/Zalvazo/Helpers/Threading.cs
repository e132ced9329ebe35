/*
 * Runs a delegate on a chosen dispatcher's thread, directly when already there, otherwise by a
 * blocking Invoke. The default constructor captures the dispatcher of the constructing thread, so
 * it must run on the UI thread.
 */
using System.Windows;
using System.Windows.Threading;

namespace Zalvazo.Helpers
{
    public class Threading
    {
        private Dispatcher DispatcherObject;
        private MakeThreadSafeDelegate MakeThreadSafeCallback;
        private MakeThreadSafeDelegateNoArgs MakeThreadSafeCallbackNoArgs;

        public Threading()
        {
            DispatcherObject = Dispatcher.CurrentDispatcher;
        }

        public Threading(Dispatcher dispatcherObject)
        {
            DispatcherObject = dispatcherObject;
        }

        public delegate void ThreadSafeDelegate(object[] args);
        public delegate void ThreadSafeDelegateNoArgs();

        private delegate void MakeThreadSafeDelegate(ThreadSafeDelegate sender, object[] args);
        private delegate void MakeThreadSafeDelegateNoArgs(ThreadSafeDelegateNoArgs sender);

        /// <summary>
        /// Off the dispatcher thread, this re-enters itself through the cached delegate;
        /// CheckAccess then passes and sender runs there. Each wrapper array keeps args intact.
        /// </summary>
        public void MakeThreadSafe(ThreadSafeDelegate sender, params object[] args)
        {
            if (MakeThreadSafeCallback == null) MakeThreadSafeCallback = MakeThreadSafe;
            
            if (!DispatcherObject.CheckAccess())
            {
                DispatcherObject.Invoke(MakeThreadSafeCallback, new object[] { sender, args });
            }
            else
            {
                sender(args);
            }
        }

        public void MakeThreadSafe(ThreadSafeDelegateNoArgs sender)
        {
            if (MakeThreadSafeCallbackNoArgs == null) MakeThreadSafeCallbackNoArgs = MakeThreadSafe;

            if (!DispatcherObject.CheckAccess())
            {
                DispatcherObject.Invoke(MakeThreadSafeCallbackNoArgs, new object[] { sender });
            }
            else
            {
                sender();
            }
        }
    }
}
