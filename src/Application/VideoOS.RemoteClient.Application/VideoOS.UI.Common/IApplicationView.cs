using System;
using System.ComponentModel;
using System.Windows;

namespace VideoOS.UI.Common
{
    /// <summary>
    /// The main window, as the application drives it.
    /// </summary>
    public interface IApplicationView
    {
        event EventHandler LocationChanged;

        event EventHandler SizeChanged;

        event CancelEventHandler Closing;

        event EventHandler Activated;

        event EventHandler Deactivated;

        string Title { get; set; }

        string Name { get; }

        double Top { get; set; }

        double Left { get; set; }

        double Width { get; set; }

        double Height { get; set; }

        void SetMainControl(object mainUiControl);

        void SetMinimumSize(double width, double height);

        /// <summary>
        /// Closes the window; true when the closing was cancelled.
        /// </summary>
        bool Close();

        void ShowMainWindow();

        void Activate();

        Rect GetRestoreBounds();
    }
}
