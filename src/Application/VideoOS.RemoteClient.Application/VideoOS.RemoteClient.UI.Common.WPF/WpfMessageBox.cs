using System;
using System.Windows;

namespace VideoOS.RemoteClient.UI.Common.WPF.Utils.MessageBox
{
    public enum WpfMessageBoxButton
    {
        Ok = MessageBoxButton.OK
    }

    public enum WpfMessageBoxImage
    {
        Warning = MessageBoxImage.Warning
    }

    /// <summary>
    /// A message box over the owner window, or over none when the owner is null.
    /// </summary>
    public static class WpfMessageBox
    {
        public static MessageBoxResult Show(Window owner, string message, string caption, WpfMessageBoxButton button, WpfMessageBoxImage image)
        {
            return Show(owner, message, caption, null, button, image);
        }

        /// <summary>
        /// Shows the message with the exception's details below it.
        /// </summary>
        public static MessageBoxResult Show(Window owner, string message, string caption, Exception exception, WpfMessageBoxButton button, WpfMessageBoxImage image)
        {
            if (exception != null)
                message += Environment.NewLine + Environment.NewLine + exception;

            return owner == null
                ? System.Windows.MessageBox.Show(message, caption, (MessageBoxButton)button, (MessageBoxImage)image)
                : System.Windows.MessageBox.Show(owner, message, caption, (MessageBoxButton)button, (MessageBoxImage)image);
        }
    }
}
