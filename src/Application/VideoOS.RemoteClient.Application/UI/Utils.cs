using System.Windows.Forms;

namespace VideoOS.RemoteClient.Application.UI
{
    public static class Utils
    {
        public static void ShowMessageAsError(string caption, string text, IWin32Window owner)
        {
            MessageBox.Show(owner, text, caption, MessageBoxButtons.OK, MessageBoxIcon.Error);
        }
    }
}
