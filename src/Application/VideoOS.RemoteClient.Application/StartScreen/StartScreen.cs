using System.Drawing;
using System.Windows.Forms;
using VideoOS.RemoteClient.Application.Controllers;

namespace VideoOS.RemoteClient.StartScreen
{
    /// <summary>
    /// The screen shown when the program starts: the product's name.
    /// </summary>
    public class StartScreen : Label
    {
        public StartScreen()
        {
            Text = OemResourceController.Instance.ProductNameString;
            TextAlign = ContentAlignment.MiddleCenter;
            Dock = DockStyle.Fill;
            Font = new Font(Font.FontFamily, 20);
        }
    }
}
