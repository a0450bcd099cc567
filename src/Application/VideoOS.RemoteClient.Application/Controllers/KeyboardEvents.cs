using System.Windows.Forms;

namespace VideoOS.RemoteClient.Application.Controllers
{
    /// <summary>
    /// The key presses that the main window receives.
    /// </summary>
    public class KeyboardEvents
    {
        public event KeyPressEventHandler KeyPress;

        public void SignalKeyPress(KeyPressEventArgs e) => KeyPress?.Invoke(this, e);
    }
}
