/*
 * Adapts a Windows Forms form to IApplicationView through explicit interface members, mapping the
 * interface's double positions and sizes onto the form's integer ones and Deactivated onto
 * Deactivate. The interface members not written here (LocationChanged, SizeChanged, Closing,
 * Activated, Name, Activate) are met by the form's own public members.
 */
using System;
using System.Windows.Forms;

namespace VideoOS.UI.Common.Forms
{
    /// <summary>
    /// A Windows Forms main window of the application.
    /// </summary>
    public class ApplicationFormBase : Form, IApplicationView
    {
        event EventHandler IApplicationView.Deactivated
        {
            add => Deactivate += value;
            remove => Deactivate -= value;
        }

        string IApplicationView.Title
        {
            get => Text;
            set => Text = value;
        }

        double IApplicationView.Top
        {
            get => Top;
            // The cast truncates toward zero: 10.7 becomes 10 and -0.5 becomes 0; the same holds
            // for the setters below.
            set => Top = (int)value;
        }

        double IApplicationView.Left
        {
            get => Left;
            set => Left = (int)value;
        }

        double IApplicationView.Width
        {
            get => Width;
            set => Width = (int)value;
        }

        double IApplicationView.Height
        {
            get => Height;
            set => Height = (int)value;
        }

        void IApplicationView.SetMainControl(object mainUiControl)
        {
            // Any non-Control object, such as a WPF element, makes this cast throw
            // InvalidCastException.
            Control control = (Control)mainUiControl;
            control.Dock = DockStyle.Fill;
            // Removes the previous main control without disposing it.
            Controls.Clear();
            Controls.Add(control);
        }

        void IApplicationView.SetMinimumSize(double width, double height)
        {
            MinimumSize = new System.Drawing.Size((int)width, (int)height);
        }

        bool IApplicationView.Close()
        {
            Close();
            // A Closing handler that cancels leaves the form visible, so this returns true exactly
            // in the cancelled case the interface describes.
            return Visible;
        }

        void IApplicationView.ShowMainWindow()
        {
            Show();
        }

        System.Windows.Rect IApplicationView.GetRestoreBounds()
        {
            // Converts the form's restore bounds into a WPF Rect so both window kinds answer with
            // the same type.
            return new System.Windows.Rect(RestoreBounds.X, RestoreBounds.Y, RestoreBounds.Width, RestoreBounds.Height);
        }
    }
}
