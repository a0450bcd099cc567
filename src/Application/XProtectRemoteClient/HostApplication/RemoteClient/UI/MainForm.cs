/*
 * Starts the remote client and runs its main window. Main registers process-wide exception
 * handlers, shows the splash screen, stores the parsed command line, loads plugins and then runs
 * MainForm. In OnLoad the form creates the Application object and queues its Start call; the
 * form's closing, closed, help and move events are passed on to that object. Every exception
 * reported through Main, OnLoad or the global handlers ends in HandleException. It tries to report
 * the exception to usage tracking, writes an XML log (keeping at most ten), shows a dialog and
 * then ends the process.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Threading;
using System.Windows.Forms;
using System.Xml;
using VideoOS.RemoteClient.Application;
using VideoOS.RemoteClient.Application.Common;
using VideoOS.RemoteClient.Application.Controllers;
using VideoOS.RemoteClient.Application.UI;
using VideoOS.UI.Common.Forms;
using VideoOS.Utilities.CommandLine;

namespace VideoOS.RemoteClient.UI
{
    /// <summary>
    /// The startup form for the application
    /// </summary>
    public class MainForm : ApplicationFormBase
    {
        /// <summary>
        /// Required designer variable.
        /// </summary>
        private Container components = null;

        /// <summary>
        /// Created in OnLoad, so it stays null until the form first loads.
        /// </summary>
        private VideoOS.RemoteClient.Application.Application _application;

        /// <summary>
        /// Initializes a new instance of the <see cref="MainForm" /> class.
        /// </summary>
        public MainForm()
        {
            InitializeComponent();
        }

        private void InitializeComponent()
        {
            ComponentResourceManager resources = new ComponentResourceManager(typeof(MainForm));

            SuspendLayout();

            resources.ApplyResources(this, "$this");
            Name = "MainForm";
            this.Closed += new EventHandler(MainForm_Closed);
            this.Closing += new CancelEventHandler(MainForm_Closing);
            this.HelpRequested += new HelpEventHandler(MainForm_HelpRequested);
            this.LocationChanged += new EventHandler(MainForm_LocationChanged);

            ResumeLayout(false);
            MaximizeBox = false;
        }

        /// <summary>
        /// Clean up any resources being used.
        /// </summary>
        protected override void Dispose(bool disposing)
        {
            if (disposing)
            {
                if (components != null)
                {
                    components.Dispose();
                }

                base.Dispose(disposing);
            }
            else
            {
                base.Dispose(false);
            }
        }

        #region Load/Unload methods

        /// <summary>
        /// The application begins running with this function
        /// </summary>
        /// <param name="args">The command line arguments</param>
        [STAThread]
        private static void Main(string[] args)
        {
            try
            {
                try
                {
                    // Registered before the splash screen and plugin loading so that failures in
                    // those steps also reach HandleException.
                    AppDomain.CurrentDomain.UnhandledException += CurrentDomain_UnhandledException;
                    System.Windows.Forms.Application.ThreadException += Application_ThreadException;
                }
                catch (System.Security.SecurityException)
                {
                    // We got a SecurityException trying to set the event handlers, so we're running in low trust environment.
                    // Safe to continue without unhandle exception handler.
                }

                VideoOS.RemoteClient.Application.Application.ShowSplashScreen();
                VideoOS.RemoteClient.Application.Application.Arguments = new Arguments(args);
                VideoOS.RemoteClient.Application.Application.LoadPlugins();

                Thread.CurrentThread.Name = "Main Thread.";
                VideoOS.RemoteClient.Application.Application.StartScreenType = typeof(VideoOS.RemoteClient.StartScreen.StartScreen);
                MainForm mf = new MainForm();
                // Setting MaximizedBounds to the working area keeps a maximized window from
                // covering the taskbar.
                mf.MaximizedBounds = SystemInformation.WorkingArea;
                mf.StartPosition = FormStartPosition.CenterScreen;
                mf.Size = new System.Drawing.Size(1024, 668);

                // Blocks until the form closes. Exceptions thrown out of the message loop are
                // caught below.
                System.Windows.Forms.Application.Run(mf);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Starts the load process
        /// </summary>
        /// <param name="e"></param>
        protected override void OnLoad(EventArgs e)
        {
            base.OnLoad(e);
            try
            {
                // If construction throws, HandleException ends the process, so the queued DoShow
                // never runs with a null _application.
                _application = new VideoOS.RemoteClient.Application.Application(this);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            // BeginInvoke queues Start on the message loop. It runs after OnLoad and the rest of
            // the load sequence have returned, not inside the Load event.
            BeginInvoke(new MethodInvoker(DoShow));
        }

        private void DoShow()
        {
            _application.Start();
        }
        #endregion

        private void MainForm_Closing(object sender, CancelEventArgs e)
        {
            _application.Closing(e);
        }

        private void MainForm_Closed(object sender, EventArgs e)
        {
            _application.Closed();
        }

        private void MainForm_HelpRequested(object sender, HelpEventArgs hlpevent)
        {
            ApplicationController.ShowHelp(sender as Control);
        }

		private void MainForm_LocationChanged(object sender, EventArgs e)
		{
            // Guarded because the form can be positioned before OnLoad creates the application
            // object, for example when CenterScreen is applied.
            if (_application != null)
                _application.ApplicationLocationChanged();
		}

        /// <summary>
        /// An unhandled exception has occured on the main UI thread.
        /// </summary>
        private static void Application_ThreadException(object sender, ThreadExceptionEventArgs e)
        {
            HandleException(e.Exception);
        }

        /// <summary>
        /// An unhandled exception has occured on a thread (any thread) other than the UI thread.
        /// </summary>
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            // ExceptionObject can be something other than an Exception. In that case null is
            // passed, and HandleException goes straight to the general dialog.
            HandleException(e.ExceptionObject as Exception);
        }

        /// <summary>
        /// Never returns normally. The finally block always calls Environment.Exit(-1), whether
        /// reporting succeeds or fails.
        /// </summary>
        private static void HandleException(Exception exception)
        {
            try
            {
                string pathToExceptionLog = "";
                bool containsSecurityException = false;

                if (exception != null)
                {
                    // Usage tracking and log saving each have their own catch, so a failure in one
                    // does not stop the other or the dialog.
                    try
                {
                    // tracking exception
                        VideoOS.RemoteClient.Application.Application.UsageTrackingManager.TrackException(exception);
                        VideoOS.RemoteClient.Application.Application.UsageTrackingManager.Stop();
                    }
                    catch
                    {
                    }

                    try
                    {
                        // If saving fails, pathToExceptionLog keeps its initial value and the
                        // dialog is still shown.
                        pathToExceptionLog = SaveException(exception);
                    }
                    catch
                    {
                    }

                    // find out if there is a SecurityException anywhere in the chain of inner exceptions
                    for (Exception i = exception; i != null; i = i.InnerException)
                    {
                        // The whole inner-exception chain is searched. For example, a
                        // TargetInvocationException that wraps a SecurityException still gets the
                        // security message.
                        if (i is System.Security.SecurityException)
                        {
                            containsSecurityException = true;
                            break;
                        }
                    }
                }

                if (containsSecurityException)
                {
                    // we got a SecurityException - therefore showing a specific message
                    string informationText = string.Format(VideoOS.RemoteClient.MainApp.Strings.SecurityExceptionLine1, ControllerManager.OemResourceController.ProductNameString);                    
                    informationText +=  Environment.NewLine;
                    informationText += Environment.NewLine;
                    informationText += string.Format(VideoOS.RemoteClient.MainApp.Strings.SecurityExceptionLine2, ControllerManager.OemResourceController.ProductNameString);
                    // The security case shows a plain error message instead of the detailed
                    // dialog, and it never gets the log path.
                    Utils.ShowMessageAsError(ControllerManager.OemResourceController.ProductNameString, informationText, null);
                }
                else
                {
                    // general exception handler
                    DialogUnhandledException form = new DialogUnhandledException(ControllerManager.OemResourceController.ProductNameString, exception);
                    form.ShowMessageInDetails = true;
                    form.PathToExceptionLog = pathToExceptionLog;
                    form.ShowDialog();
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                // This ends the process with exit code -1 once the dialog closes or display fails.
                Environment.Exit(-1);
                System.Windows.Forms.Application.Exit();
            }
        }

        #region Save Exception

        private static string SaveException(Exception exception)
        {
            // Create the folder
            string fileFormat = ApplicationDataPath.BuildCommonApplicationDataFilePath("Exceptions", "ExceptionLog_{0}.xml"); // store path to enable failed log to be written
            // This is the same folder as fileFormat, but without a file name. It is used to list
            // existing logs for pruning.
            string folderOnly = ApplicationDataPath.BuildCommonApplicationDataFilePath("Exceptions", "");

            // delete files beyond the MaxExceptionFileCount
            int maxFileCount = 10;
            try
            {
                string[] allFiles = Directory.GetFiles(folderOnly, "ExceptionLog_*");
                // This leaves room for the file about to be written. With 12 existing logs, 12 - 9
                // = 3 of the oldest are deleted, leaving 9, and the new log makes 10.
                int excessiveFiles = allFiles.Length - (maxFileCount - 1);
                if (excessiveFiles > 0)
                {
                    // sort files based on time created
                    SortedList<DateTime, string> orderedFiles = new SortedList<DateTime, string>();
                    foreach (string file in allFiles)
                    {
                        DateTime creationTime = File.GetCreationTime(file);
                        // SortedList rejects duplicate keys. If two logs share a creation time,
                        // Add throws, the catch below swallows it, and nothing is deleted this
                        // time.
                        orderedFiles.Add(creationTime, file);
                    }

                    // delete the oldest files
                    for (int i = 0; i < excessiveFiles; i++)
                    {
                        // Values are in ascending creation-time order, so index 0 is the oldest
                        // file.
                        File.Delete(orderedFiles.Values[i]);
                    }
                }
            }
            catch (Exception)
            {
            }

            string directoryName = Path.GetDirectoryName(fileFormat);
            // The folder is created only after pruning. On a first run, GetFiles on the missing
            // folder throws into the empty catch, and pruning is skipped.
            if (!Directory.Exists(directoryName))
                Directory.CreateDirectory(directoryName);

            return CreateExceptionFile(exception, fileFormat);
        }

        private static string CreateExceptionFile(Exception exception, string exceptionFilePath)
        {
            // The local time fills the {0} placeholder, using dots instead of colons between time
            // parts so the name is valid on the file system. Ten-thousandths of a second make
            // repeated names unlikely.
            string file = string.Format(exceptionFilePath, DateTime.Now.ToString("yyyy-MM-ddTHH.mm.ss.ffff"));

            XmlWriter w = XmlWriter.Create(file);
            if (w != null)
            {
                w.WriteStartDocument();
                w.WriteStartElement("ExceptionLog");

                w.WriteStartElement("TimeStamp");
                // The TimeStamp element records UTC, while the file name uses local time.
                w.WriteValue(DateTime.UtcNow);
                w.WriteEndElement();

                w.WriteStartElement("Exception");
                WriteException(exception, w);
                w.WriteEndElement();

                w.WriteEndElement();
                w.WriteEndDocument();
                w.Flush();
                w.Close();
            }
            return file;
        }

        /// <summary>
        /// Writes one exception's fields to the writer, then recurses. Each inner exception is
        /// nested inside an InnerException element, so the XML nesting depth matches the length of
        /// the chain.
        /// </summary>
        private static void WriteException(Exception exception, XmlWriter writer)
        {
            writer.WriteStartElement("ExceptionType");
            writer.WriteValue(exception.GetType().FullName);
            writer.WriteEndElement();

            writer.WriteStartElement("Message");
            // Null Message, Source or StackTrace values are written as empty text. A StackTrace is
            // null, for example, when the exception was never thrown.
            writer.WriteValue(exception.Message ?? "");
            writer.WriteEndElement();

            writer.WriteStartElement("Source");
            writer.WriteValue(exception.Source ?? "");
            writer.WriteEndElement();

            writer.WriteStartElement("StackTrace");
            writer.WriteValue(exception.StackTrace ?? "");
            writer.WriteEndElement();

            if (exception.InnerException != null)
            {
                writer.WriteStartElement("InnerException");
                WriteException(exception.InnerException, writer);
                writer.WriteEndElement();
            }
        }

        #endregion
    }
}
