/*
 * Gives the main window its option reader and key-press channel, and shows help from the HelpUrl
 * setting.
 */
using System.Configuration;
using System.Windows.Forms;
using VideoOS.RemoteClient.Application.Data.Options;

namespace VideoOS.RemoteClient.Application.Controllers
{
    public class ApplicationController
    {
        public OptionManager OptionManager { get; } = new OptionManager();

        public KeyboardEvents KeyboardEvents { get; } = new KeyboardEvents();

        /// <summary>
        /// Shows the help that the HelpUrl setting points at.
        /// </summary>
        public static void ShowHelp(Control parent)
        {
            // When HelpUrl is not set, AppSettings yields null and that null is what Help.ShowHelp
            // receives.
            Help.ShowHelp(parent, ConfigurationManager.AppSettings["HelpUrl"]);
        }
    }
}
