using System.Windows;
using System.Windows.Interop;
using VideoOS.RemoteClient.Application.Controllers;

namespace VideoOS.RemoteClient.Application.UI
{
    /// <summary>
    /// A WPF main window of the application; its handle exists once it is constructed.
    /// </summary>
    public class ApplicationWindowBase : Window
    {
        public ApplicationWindowBase()
        {
            new WindowInteropHelper(this).EnsureHandle();
        }

        protected static ControllerManager ControllerManager => Application.ControllerManager;

        /// <summary>
        /// The window's bounds as they are when it is neither maximized nor minimized.
        /// </summary>
        public Rect GetRestoreBounds() => RestoreBounds;
    }
}
