/*
 * Declares the Win32 functions and constants the client uses for consoles, window style bits and
 * the system menu, and loads NVIDIA's API library.
 */
using System;
using System.Runtime.InteropServices;

namespace VideoOS.RemoteClient.Application
{
    /// <summary>
    /// The Win32 calls that the Smart Client makes.
    /// </summary>
    internal static class NativeMethods
    {
        /// <summary>
        /// Index passed to GetWindowLong and SetWindowLong to read or write the window's style
        /// bits.
        /// </summary>
        internal const int GWL_STYLE = -16;
        /// <summary>
        /// Style bits that show the maximize and minimize buttons; cleared or set in the value from
        /// GetWindowLong.
        /// </summary>
        internal const int WS_MAXIMIZEBOX = 0x00010000;
        internal const int WS_MINIMIZEBOX = 0x00020000;
        /// <summary>
        /// System menu command of the Close item, as passed to EnableMenuItem.
        /// </summary>
        internal const uint SC_CLOSE = 0xF060;

        [DllImport("kernel32.dll")]
        internal static extern bool AttachConsole(int processId);

        [DllImport("kernel32.dll")]
        internal static extern bool AllocConsole();

        [DllImport("kernel32.dll")]
        internal static extern bool FreeConsole();

        /// <summary>
        /// Loading NVIDIA's API makes an Optimus system run the program on the dedicated graphics processor.
        /// </summary>
        internal static void LoadNvApi64() => LoadLibrary("nvapi64.dll");

        /// <summary>
        /// Counterpart for a 32-bit process; LoadLibrary's handle is discarded, so a missing DLL
        /// yields a null handle and no error.
        /// </summary>
        internal static void LoadNvApi32() => LoadLibrary("nvapi.dll");

        [DllImport("user32.dll")]
        internal static extern IntPtr GetSystemMenu(IntPtr hWnd, bool revert);

        [DllImport("user32.dll")]
        internal static extern bool EnableMenuItem(IntPtr hMenu, uint item, uint enable);

        [DllImport("user32.dll")]
        internal static extern int GetWindowLong(IntPtr hWnd, int index);

        [DllImport("user32.dll")]
        internal static extern int SetWindowLong(IntPtr hWnd, int index, int newLong);

        [DllImport("kernel32.dll", CharSet = CharSet.Unicode)]
        private static extern IntPtr LoadLibrary(string fileName);
    }
}
