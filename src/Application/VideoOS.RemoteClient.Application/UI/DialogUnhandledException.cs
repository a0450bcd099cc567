/*
 * Shows an exception's message, optionally its full text and a log path, in a read-only text box
 * above a Close button.
 */
using System;
using System.Windows.Forms;

namespace VideoOS.RemoteClient.Application.UI
{
    /// <summary>
    /// Tells the user of an exception that closes the program.
    /// </summary>
    public class DialogUnhandledException : Form
    {
        private readonly Exception _exception;

        public DialogUnhandledException(string caption, Exception exception)
        {
            _exception = exception;
            Text = caption;
            StartPosition = FormStartPosition.CenterScreen;
            Size = new System.Drawing.Size(640, 400);
        }

        public bool ShowMessageInDetails { get; set; }

        public string PathToExceptionLog { get; set; }

        /// <summary>
        /// The text is built here, not in the constructor, so ShowMessageInDetails and
        /// PathToExceptionLog set after construction are taken into account.
        /// </summary>
        protected override void OnLoad(EventArgs e)
        {
            // A null exception gives null, which the concatenations below treat as empty text.
            string text = _exception?.Message;
            if (ShowMessageInDetails)
                text += Environment.NewLine + Environment.NewLine + _exception;
            if (!string.IsNullOrEmpty(PathToExceptionLog))
                text += Environment.NewLine + Environment.NewLine + PathToExceptionLog;

            Button closeButton = new Button { Text = "Close", Dock = DockStyle.Bottom, DialogResult = DialogResult.OK };
            // The button, added after the text box, is docked first, so the filling text box takes
            // only the space above it.
            Controls.Add(new TextBox { Text = text, Multiline = true, ReadOnly = true, ScrollBars = ScrollBars.Both, Dock = DockStyle.Fill });
            Controls.Add(closeButton);
            // Enter presses Close, and its OK DialogResult closes a modally shown dialog.
            AcceptButton = closeButton;
            base.OnLoad(e);
        }
    }
}
