/*
 * A window that shows the given text with a close button, titled from the string resources.
 */
using System.Windows;
using System.Windows.Controls;
using VideoOS.RemoteClient.MainApp;

namespace VideoOS.RemoteClient.UI.Login
{
    /// <summary>
    /// Tells that this version of Windows is not supported.
    /// </summary>
    public class UnsupportedOS : Window
    {
        public UnsupportedOS(string text)
        {
            Title = Strings.WindowsVersionMissmatchTitle;
            // Sizes the window to its content, which is at most 400 wide because the text wraps at
            // MaxWidth.
            SizeToContent = SizeToContent.WidthAndHeight;
            WindowStartupLocation = WindowStartupLocation.CenterScreen;

            StackPanel panel = new StackPanel { Margin = new Thickness(10) };
            panel.Children.Add(new TextBlock { Text = text, TextWrapping = TextWrapping.Wrap, MaxWidth = 400 });
            // IsCancel makes Escape press this button, which closes a window shown with
            // ShowDialog.
            panel.Children.Add(new Button { Content = Strings.WindowsVersionMissmatchCloseButton, IsCancel = true, HorizontalAlignment = HorizontalAlignment.Right, Margin = new Thickness(0, 10, 0, 0), Padding = new Thickness(10, 2, 10, 2) });
            Content = panel;
        }
    }
}
