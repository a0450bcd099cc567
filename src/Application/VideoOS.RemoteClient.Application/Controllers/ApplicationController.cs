using System.Configuration;
using System.Windows.Forms;

namespace VideoOS.RemoteClient.Application.Controllers
{
    public class ApplicationController
    {
        /// <summary>
        /// Shows the help that the HelpUrl setting points at.
        /// </summary>
        public static void ShowHelp(Control parent)
        {
            Help.ShowHelp(parent, ConfigurationManager.AppSettings["HelpUrl"]);
        }
    }
}
