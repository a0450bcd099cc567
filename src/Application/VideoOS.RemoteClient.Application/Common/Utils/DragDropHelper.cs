using System;
using System.Runtime.InteropServices;

namespace VideoOS.RemoteClient.Application.Common.Utils
{
    /// <summary>
    /// Drag and drop between Smart Clients: the window message that tells the process id of the drop target.
    /// </summary>
    public static class DragDropHelper
    {
        public static readonly int DropTargetSmartClientProcessIdMessageId = RegisterWindowMessage("VideoOS.DropTargetSmartClientProcessId");

        public static int DropTargetSmartClientProcessId { get; private set; }

        public static void ProcessDropTargetSmartClientProcessId(IntPtr wParam, IntPtr lParam)
        {
            DropTargetSmartClientProcessId = wParam.ToInt32();
        }

        [DllImport("user32.dll", CharSet = CharSet.Unicode)]
        private static extern int RegisterWindowMessage(string message);
    }
}
