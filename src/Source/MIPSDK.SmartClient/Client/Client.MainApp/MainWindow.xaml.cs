/*
 * Hosts the client's main WPF window and exposes it to the application layer through
 * IApplicationView. Construction installs unhandled-exception handlers, shows the splash screen,
 * loads plugins and starts filtering thread messages for key presses. Start must be called
 * afterwards: it creates the Application object, which drives the window through the interface
 * members. Window events are passed on to subscribers of the explicit interface events, whose add
 * and remove share one lock. Any unhandled exception goes to HandleException, which records it to
 * telemetry and to an XML log, shows a message chosen for the kind of failure, and always ends the
 * process.
 */
using System;
using System.Reflection;
using System.Windows;
using System.ComponentModel;
using System.Globalization;
using System.Security;
using System.Threading.Tasks;
using System.Windows.Interop;
using VideoOS.Platform;
using VideoOS.RemoteClient.Application;
using VideoOS.RemoteClient.Application.Controllers;
using VideoOS.RemoteClient.Application.Data.ConfigurationItems;
using VideoOS.RemoteClient.Application.Data.Options;
using VideoOS.RemoteClient.Application.MIP.Manager;
using VideoOS.RemoteClient.Application.Common;
using VideoOS.RemoteClient.Application.Common.Plugin;
using VideoOS.RemoteClient.Application.Common.Utils;
using VideoOS.RemoteClient.Application.UI;
using VideoOS.RemoteClient.SharedComponent.Options;
using VideoOS.RemoteClient.UI.Common.WPF.Utils.AssemblyVersionCheck;
using VideoOS.UI.Common;
using System.Collections.Generic;
using VideoOS.RemoteClient.Common.Definition;
using VideoOS.RemoteClient.UI.Common.WPF.Utils.MessageBox;
using WF = System.Windows.Forms;
using VideoOS.RemoteClient.UI.Common.WPF.Utils.Threading;
using Telemetry = VideoOS.Common.Telemetry.Telemetry;
using Microsoft.Extensions.Logging;
using System.Windows.Controls;

namespace VideoOS.RemoteClient.MainApp
{
    /// <summary>
    /// Interaction logic for MainWindow.xaml
    /// </summary>
    public sealed partial class MainWindow : ApplicationWindowBase, IApplicationView
    {
        /// <summary>
        /// One lock object serves all five explicit event accessors, so concurrent add and remove
        /// calls on any of the backing delegates declared at the end of the class are serialized.
        /// </summary>
        private readonly object _addRemoveEventHandlerLock = new object();

        /// <summary>
        /// Subscribers are invoked from Window_LocationChanged only after the deferred check finds
        /// part of the window on a screen.
        /// </summary>
        event EventHandler IApplicationView.LocationChanged
        {
            add { lock (_addRemoveEventHandlerLock) { _locationChanged += value; } }
            remove { lock (_addRemoveEventHandlerLock) { _locationChanged -= value; } }
        }

        event EventHandler IApplicationView.SizeChanged
        {
            add { lock (_addRemoveEventHandlerLock) { _sizeChanged += value; } }
            remove { lock (_addRemoveEventHandlerLock) { _sizeChanged -= value; } }
        }

        /// <summary>
        /// Subscribers run in Window_Closing before the application's own Closing call, and any of
        /// them can set Cancel.
        /// </summary>
        event CancelEventHandler IApplicationView.Closing
        {
            add { lock (_addRemoveEventHandlerLock) { _cancelEventHandler += value; } }
            remove { lock (_addRemoveEventHandlerLock) { _cancelEventHandler -= value; } }
        }

        event EventHandler IApplicationView.Activated
        {
            add { lock (_addRemoveEventHandlerLock) { _activated += value; } }
            remove { lock (_addRemoveEventHandlerLock) { _activated -= value; } }
        }

        event EventHandler IApplicationView.Deactivated
        {
            add { lock (_addRemoveEventHandlerLock) { _deactivated += value; } }
            remove { lock (_addRemoveEventHandlerLock) { _deactivated -= value; } }
        }

        /// <summary>
        /// Windows character message id; ComponentDispatcher_ThreadFilterMessage reacts only to
        /// this message.
        /// </summary>
        private const int WM_CHAR = 0x0102;
        /// <summary>
        /// Flag passed to EnableMenuItem to gray out the close item of the system menu.
        /// </summary>
        private const uint MF_GRAYED = 0x0001;

        /// <summary>
        /// Private static field of SystemParameters found by reflection; it is null when the field
        /// does not exist, and then the drop alignment is left unchanged.
        /// </summary>
        private static readonly FieldInfo _menuDropAlignmentField;

        private Application.Application _application;
        /// <summary>
        /// Set from the final Cancel value in Window_Closing, then returned by
        /// IApplicationView.Close after Window.Close has raised Closing.
        /// </summary>
        private bool _closeCancelled;

        /// <summary>
        /// Manifest module file names of assemblies whose plugins are left out of the exception
        /// log, unless IncludeAllPluginTypesInExceptionLog is set.
        /// </summary>
        private static List<string> _negativListOfAssembliesToDump = new List<string>(new string[]
        {
            "VideoOS.RemoteClient.Application.dll",
            "VideoOS.RemoteClient.Plugin.Carrousel.dll",
            "VideoOS.RemoteClient.Plugin.Hotspot.dll",
            "VideoOS.RemoteClient.Plugin.HtmlViewItem.dll",
            "VideoOS.RemoteClient.Plugin.HIDSupport.dll",
            "VideoOS.RemoteClient.Plugin.KeyboardSupport.dll",
            "VideoOS.RemoteClient.Plugin.Map.dll",
            "VideoOS.RemoteClient.Plugin.OutgoingAudio.dll",
            "VideoOS.RemoteClient.Plugin.VideoWall.dll",
            "VideoOS.RemoteClient.Plugin.Matrix.dll",
            "VideoOS.RemoteClient.Plugin.AdvKeyControl.dll",
            "VideoOS.RemoteClient.API.dll",
            "VideoOS.Event.PlatformPlugin.dll",
            "VideoOS.LPR.PluginClient.dll",
            "VideoOS.Platform.dll",
            "VideoOS.RemoteClient.AccessControl.dll",
            "VideoOS.RemoteClient.Plugin.Transact.dll"
        });

        /// <summary>
        /// Runs once before the first MainWindow is created. It corrects the alignment at once and
        /// again after every static SystemParameters property change, because the system value can
        /// change while the client runs.
        /// </summary>
        static MainWindow()
        {
            _menuDropAlignmentField = typeof(SystemParameters).GetField("_menuDropAlignment", BindingFlags.NonPublic | BindingFlags.Static);
            EnsureStandardPopupAlignment();
            SystemParameters.StaticPropertyChanged += SystemParameters_StaticPropertyChanged;
        }

        private static void SystemParameters_StaticPropertyChanged(object sender, PropertyChangedEventArgs e)
        {
            EnsureStandardPopupAlignment();
        }

        private static void EnsureStandardPopupAlignment()
        {
            // Writes only when the system reports right-aligned menu drops and reflection found
            // the field; storing false makes SystemParameters.MenuDropAlignment report standard
            // left alignment.
            if (SystemParameters.MenuDropAlignment && _menuDropAlignmentField != null)
            {
                _menuDropAlignmentField.SetValue(null, false);
            }
        }

        /// <summary>
        /// Default constructor
        /// </summary>
        public MainWindow()
        {
            // InitializeComponent runs first so the XAML content exists before ConstructorBody
            // shows the splash screen and loads plugins.
            InitializeComponent();
            ConstructorBody();
            // Hooks the window procedure so the drag-and-drop process id message reaches WndProc.
            HwndSource source = HwndSource.FromHwnd(new System.Windows.Interop.WindowInteropHelper(this).Handle);
            source.AddHook(new HwndSourceHook(WndProc));
        }

        /// <summary>
        /// Reacts only to the drag-and-drop process id message. It never sets handled and always
        /// returns zero, so every message still gets normal processing.
        /// </summary>
        private static IntPtr WndProc(IntPtr hwnd, int msg, IntPtr wParam, IntPtr lParam, ref bool handled)
        {
            if (msg == DragDropHelper.DropTargetSmartClientProcessIdMessageId)
            {
                DragDropHelper.ProcessDropTargetSmartClientProcessId(wParam, lParam);
            }
            return IntPtr.Zero;
        }

        [SecurityCritical]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void ConstructorBody()
        {
            // Any exception during startup goes to HandleException, which ends the process.
            try
            {
                try
                {
                    // The dispatcher handler receives UI-thread exceptions; the AppDomain handler
                    // receives exceptions from any thread.
                    System.Windows.Application.Current.DispatcherUnhandledException += Current_DispatcherUnhandledException;
                    AppDomain.CurrentDomain.UnhandledException +=
                        CurrentDomain_UnhandledException;
                }
                catch (SecurityException)
                {
                    //under medium trust, we can't attach to the AppDomain.UnhandledException event
                }

                // The splash screen is shown before the slower plugin loading, and Arguments are
                // assigned before LoadPlugins runs.
                Application.Application.ShowSplashScreen();

                Application.Application.Arguments = App.Args;
                Application.Application.LoadPlugins();
                System.Threading.Thread.CurrentThread.Name = "Main Thread.";

                // Removed again in Window_Closed.
                ComponentDispatcher.ThreadFilterMessage += ComponentDispatcher_ThreadFilterMessage;
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }
        }

        /// <summary>
        /// Turns each WM_CHAR into a Windows Forms KeyPressEventArgs and signals it to the
        /// application's keyboard events; for example, wParam 0x41 becomes the character 'A'. It
        /// never sets handled, so WPF still receives the character.
        /// </summary>
        private void ComponentDispatcher_ThreadFilterMessage(ref MSG msg, ref bool handled)
        {
            try
            {
                switch (msg.message)
                {
                    case WM_CHAR:
                        {
                            var e = new WF.KeyPressEventArgs((char)msg.wParam.ToInt64());
                            Application.Application.ControllerManager.ApplicationController.KeyboardEvents.SignalKeyPress(e);
                            break;
                        }
                    default:
                        break;
                }
            }
            catch (OverflowException)
            {
                // Conversion failures are logged as warnings and the key press is dropped instead
                // of rethrown.
                Telemetry.ProcessLoggerFactoryInstance.CreateLogger("Client").LogWarning("A keypress could not be interpreted because the input value was too high.");
            }
            catch (InvalidCastException)
            {
                Telemetry.ProcessLoggerFactoryInstance.CreateLogger("Client").LogWarning("A keypress could not be interpreted because it could not be cast to a character.");
            }
        }

        private void MainWindow_SizeChanged(object sender, SizeChangedEventArgs e)
        {
            _sizeChanged?.Invoke(this, e);
        }

        /// <summary>
        /// Icon and Application are created inside the try. If either throws, HandleException exits
        /// the process, so the null-conditional Start call runs only when construction succeeded.
        /// </summary>
        [SecurityCritical]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        public void Start()
        {
            try
            {
                Icon = OemResourceController.Instance.ApplicationIcon;
                _application = new Application.Application(this);
            }
            catch (Exception ex)
            {
                HandleException(ex);
            }

            _application?.Start();
        }

        /// <summary>
        /// Interface subscribers run first, then the application, which may also cancel. The
        /// resulting Cancel value is kept for IApplicationView.Close.
        /// </summary>
        private void Window_Closing(object sender, CancelEventArgs e)
        {
            _cancelEventHandler?.Invoke(this, e);
            _application.Closing(e);
            _closeCancelled = e.Cancel;
        }

        /// <summary>
        /// The thread message filter is removed first so that no key presses reach controllers that
        /// are shutting down. The closed event fires before the controller manager is shut down.
        /// </summary>
        private void Window_Closed(object sender, EventArgs e)
        {
            System.Windows.Interop.ComponentDispatcher.ThreadFilterMessage -= new ThreadMessageEventHandler(ComponentDispatcher_ThreadFilterMessage);
            _application.FireClosedEvent();
            _application.ShutdownControllerManager();

            // When the system allows only FIPS algorithms, the process is ended here with exit
            // code 0 instead of waiting for normal shutdown.
            if (System.Security.Cryptography.CryptoConfig.AllowOnlyFipsAlgorithms)
            {
                System.Environment.Exit(0);
            }
        }

        private void Window_LocationChanged(object sender, EventArgs e)
        {
            // Deferred at Background priority so that the check sees the final position after
            // pending work. A window with no part on any screen is moved to 10% of the primary
            // screen's size; for example, on a 1920x1080 primary screen Left becomes 192 and Top
            // becomes 108. This move raises LocationChanged again, and that check then passes.
            Dispatcher.BeginInvoke(() =>
            {
                if (IsPartOfWindowInsideScreens())
                {
                    _locationChanged?.Invoke(this, e);
                    _application?.ApplicationLocationChanged();
                }
                else
                {
                    WF.Screen primaryScreen = WF.Screen.PrimaryScreen;
                    var primaryScreenBounds = primaryScreen.Bounds;
                    double factor = 0.1;
                    Top = primaryScreenBounds.Height * factor;
                    Left = primaryScreenBounds.Width * factor;
                }
            }, System.Windows.Threading.DispatcherPriority.Background);
        }

        private void Window_Activated(object sender, EventArgs e)
        {
            _activated?.Invoke(this, e);
        }

        private void Window_Deactivated(object sender, EventArgs e)
        {
            _deactivated?.Invoke(this, e);
        }

        /// <summary>
        /// Deferred so the title bar buttons are applied again after the state change has been
        /// processed.
        /// </summary>
        private void MainWindow_OnStateChanged(object sender, EventArgs e)
        {
            Dispatcher.BeginInvoke(UpdateTitleBarButtonsState);
        }

        #region Helpers

        /// <summary>
        /// The virtual screen is the bounding rectangle of all monitors. The window counts as
        /// visible if its top-left corner is strictly inside it, or if the two rectangles overlap.
        /// For example, with a virtual screen of 0,0 3840x1080, a window at Left -500 and Top 100
        /// with Width 800 fails the corner test but overlaps, so it returns true.
        /// </summary>
        private bool IsPartOfWindowInsideScreens()
        {
            var virtualScreenBounds = new Rect(new Point(SystemParameters.VirtualScreenLeft, SystemParameters.VirtualScreenTop), new Size(SystemParameters.VirtualScreenWidth, SystemParameters.VirtualScreenHeight));

            // The window's top left corner lies inside a screen
            if (Left > virtualScreenBounds.Left && Left < virtualScreenBounds.Right && Top > virtualScreenBounds.Top && Top < virtualScreenBounds.Bottom)
                return true;

            var windowBounds = new Rect(Left, Top, Width, Height);

            if (virtualScreenBounds.IntersectsWith(windowBounds))
                return true;

            return false;
        }

        /// <summary>
        /// Reads three options, and only an explicit False disables a button. The close option
        /// grays SC_CLOSE in the system menu. Minimize and maximize bits are only cleared, never
        /// set, in the style that is read and then written back once.
        /// </summary>
        private void UpdateTitleBarButtonsState()
        {
            IntPtr handle = new System.Windows.Interop.WindowInteropHelper(this).Handle;

            EnumOption enableCloseXButtonOption =
                ControllerManager.ApplicationController.OptionManager.GetOption(OptionId.TitleBarCloseXButton);
            if ((OptionAvailable)enableCloseXButtonOption.Value == OptionAvailable.False)
            {
                // GetSystemMenu with false returns the window's existing system menu; a zero
                // handle means there is no menu to change.
                IntPtr menu = NativeMethods.GetSystemMenu(handle, false);
                if (menu != IntPtr.Zero)
                {
                    NativeMethods.EnableMenuItem(menu, NativeMethods.SC_CLOSE, MF_GRAYED);
                }
            }

            int newWindowStyle = NativeMethods.GetWindowLong(handle, NativeMethods.GWL_STYLE);

            EnumOption enableMinimizeOption =
                ControllerManager.ApplicationController.OptionManager.GetOption(OptionId.EnableWindowMinimizeButton);
            if ((OptionAvailable)enableMinimizeOption.Value == OptionAvailable.False) //Explicitly False, default is on
            {
                newWindowStyle &= ~NativeMethods.WS_MINIMIZEBOX;
            }

            EnumOption enableMaximizeOption =
                ControllerManager.ApplicationController.OptionManager.GetOption(OptionId.EnableWindowMaximizeButton);
            if ((OptionAvailable)enableMaximizeOption.Value == OptionAvailable.False) //Explicitly False, default is on
            {
                newWindowStyle &= ~NativeMethods.WS_MAXIMIZEBOX;
            }

            NativeMethods.SetWindowLong(handle, NativeMethods.GWL_STYLE, newWindowStyle);
        }

        #endregion Helpers

        #region Exceptions

        /// <summary>
        /// Unsubscribes before handling so that an exception thrown while handling does not
        /// re-enter this handler. ExceptionObject that is not an Exception is passed on as null.
        /// </summary>
        [SecurityCritical]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private static void CurrentDomain_UnhandledException(object sender, UnhandledExceptionEventArgs e)
        {
            //go in when receive this exception, no matter it comes from main thread or wrocker thread.
            AppDomain.CurrentDomain.UnhandledException -= CurrentDomain_UnhandledException;
            HandleException(e.ExceptionObject as Exception);
        }

        [SecurityCritical]
        [System.Runtime.ExceptionServices.HandleProcessCorruptedStateExceptions]
        private void Current_DispatcherUnhandledException(object sender, System.Windows.Threading.DispatcherUnhandledExceptionEventArgs e)
        {
            //go in when receive this exception, if it comes from main thread, and not cause application terminated.
            System.Windows.Application.Current.DispatcherUnhandledException -= Current_DispatcherUnhandledException;
            HandleException(e.Exception);
        }

        /// <summary>
        /// Steps run in order: telemetry, saving the XML log, then searching the inner-exception
        /// chain for a SecurityException. The message is then chosen by the first matching case:
        /// security, path too long, render thread, MIP plugin, or generic. Each step swallows its
        /// own failures, and the finally block always exits with -1, even if showing the message
        /// throws.
        /// </summary>
        private static void HandleException(Exception exception)
        {
            try
            {
                bool securityException = false;
                if (exception != null)
                {
                    try
                    {
                        if (Application.Application.ControllerManager != null)
                        {
                            // Tracking runs only once a controller manager exists. The flush runs
                            // on a pool thread and is not awaited.
                            ClientControl.Instance.TelemetryClient.TrackException(exception, null, null);
                            _ = Task.Run(() =>
                            {
                                ClientControl.Instance.TelemetryClient.Flush();
                            });
                        }
                    }
                    catch
                    {
                        // ignored
                    }

                    // save it, so we can prompt user to send.
                    try
                    {
                        SaveException(exception);
                    }
                    catch { }

                    // Walks the whole inner chain, so a SecurityException wrapped inside another
                    // exception still selects the security message.
                    for (Exception ex = exception; ex != null; ex = ex.InnerException)
                    {
                        if (ex is SecurityException)
                        {
                            securityException = true;
                            break;
                        }
                    }
                }

                if (securityException)
                {
                    string message = string.Format(CultureInfo.CurrentCulture, Strings.SecurityExceptionLine1,
                        OemResourceController.Instance.ProductNameString);
                    message += Environment.NewLine;
                    message += Environment.NewLine;
                    message += string.Format(CultureInfo.CurrentCulture, Strings.SecurityExceptionLine2,
                        OemResourceController.Instance.ProductNameString);

                    ShowExceptionMessageBox(message);
                }
                else if (exception is ApplicationPathTooLongException appPathTooLongEx)
                {
                    ShowExceptionMessageBox(appPathTooLongEx.DisplayMessage, exception);
                }
                else if (DedicatedGraphicsProcessorHelper.IsRenderThreadException(exception))
                {
                    // A render-thread exception shows a message box only when the helper returns
                    // non-blank text.
                    string message = DedicatedGraphicsProcessorHelper.HandleRenderThreadException(exception);
                    if (!string.IsNullOrWhiteSpace(message))
                    {
                        ShowExceptionMessageBox(message);
                    }
                }
                else if (IsMipPluginRelatedException(exception, out string mipPluginMessage))
                {
                    ShowExceptionMessageBox(mipPluginMessage, exception);
                }
                else
                {
                    var message = string.Format(CultureInfo.CurrentCulture, Strings.UnhandledExceptionMessage, OemResourceController.Instance.ProductNameString);
                    ShowExceptionMessageBox(message, exception);
                }
            }
            catch (Exception)
            {
            }
            finally
            {
                Environment.Exit(-1);
            }
        }

        /// <summary>
        /// Looks for a stack frame whose declaring type's assembly path contains the plugins root
        /// folder between backslashes. It then finds a loaded plugin definition whose own assembly
        /// directory is also under that root and is a prefix of the frame's directory. For example,
        /// a frame in ...\&lt;root&gt;\Foo\bin matches a definition in ...\&lt;root&gt;\Foo. The
        /// first match formats the message; otherwise the inner exception is checked recursively.
        /// </summary>
        private static bool IsMipPluginRelatedException(Exception exception, out string message)
        {
            var exceptionStackTrace = new System.Diagnostics.StackTrace(exception);
            foreach (var stackFrame in exceptionStackTrace.GetFrames())
            {
                Type type = stackFrame.GetMethod().DeclaringType;
                var pluginsFolderPart = $"\\{SCEnvironmentManager.MIPPluginsRootFolderName}\\";
                if (type != null && type.Assembly.Location.Contains(pluginsFolderPart))
                {
                    var pluginDefinitions = Util.PluginManager.GetPluginDefinitions();
                    var assemblyDirectory = System.IO.Path.GetDirectoryName(type.Assembly.Location);
                    foreach (var pluginDefinition in pluginDefinitions)
                    {
                        var pluginDirectory = System.IO.Path.GetDirectoryName(pluginDefinition.GetType().Assembly.Location);
                        if (pluginDirectory.Contains(pluginsFolderPart) && assemblyDirectory.StartsWith(pluginDirectory))
                        {
                            message = string.Format(CultureInfo.CurrentCulture, Strings.UnhandledExceptionRelatedToMipMessage, OemResourceController.Instance.ProductNameString, pluginDefinition.Name, pluginDirectory);
                            return true;
                        }
                    }
                }
            }

            if (exception.InnerException != null && IsMipPluginRelatedException(exception.InnerException, out message))
            {
                return true;
            }
            // The out parameter must be assigned before returning false.
            message = string.Empty;

            return false;
        }

        /// <summary>
        /// Runs the box through the application dispatcher. The main window is used as owner only
        /// while it is visible; otherwise the box has no owner. The exception is passed to the box
        /// only when it was supplied.
        /// </summary>
        private static void ShowExceptionMessageBox(string message, Exception exception = null)
        {
            System.Windows.Application.Current.Dispatcher.InvokeOrCall(() =>
            {
                Window window = System.Windows.Application.Current.MainWindow?.IsVisible == true ?
                    System.Windows.Application.Current.MainWindow : null;

                if (exception != null)
                {
                    WpfMessageBox.Show(window, message, OemResourceController.Instance.ProductNameString, exception,
                        WpfMessageBoxButton.Ok, WpfMessageBoxImage.Warning);
                }
                else
                {
                    WpfMessageBox.Show(window, message, OemResourceController.Instance.ProductNameString,
                        WpfMessageBoxButton.Ok, WpfMessageBoxImage.Warning);
                }
            });
        }

        /// <summary>
        /// Keeps at most ten logs including the new one. It deletes the oldest files by creation
        /// time until nine remain; for example, 12 existing files give 12 - 9 = 3 deletions. If two
        /// files share a creation time, SortedList.Add throws and cleanup is skipped. A missing
        /// directory makes GetFiles throw, which is also swallowed.
        /// </summary>
        private static string SaveException(Exception exception)
        {
            // The {0} placeholder is filled with a timestamp in CreateExceptionFile.
            var exceptionFilePath = ApplicationDataPath.BuildCommonApplicationDataFilePath(
                "Exceptions", @"ExceptionLog_{0}.xml");

            // An empty file name yields the directory path itself.
            var saveDirectory = ApplicationDataPath.BuildCommonApplicationDataFilePath("Exceptions", "");

            const int maxSavedExceptions = 10;
            try
            {
                var files = System.IO.Directory.GetFiles(saveDirectory, "ExceptionLog_*");

                var filesToDeleteCount = files.Length - (maxSavedExceptions - 1);

                if (filesToDeleteCount > 0)
                {
                    var sorted = new SortedList<DateTime, string>();

                    foreach (var file in files)
                    {
                        var creationTime = System.IO.File.GetCreationTime(file);
                        sorted.Add(creationTime, file);
                    }

                    for (int i = 0; i < filesToDeleteCount; i++)
                    {
                        System.IO.File.Delete(sorted.Values[i]);
                    }
                }
            }
            catch (Exception)
            {
            }

            // The directory is created here if it is missing, after the cleanup attempt.
            var saveDirectoryPath = System.IO.Path.GetDirectoryName(exceptionFilePath);
            if (!System.IO.Directory.Exists(saveDirectoryPath))
            {
                System.IO.Directory.CreateDirectory(saveDirectoryPath);
            }

            return CreateExceptionFile(exception, exceptionFilePath);
        }

        private static string CreateExceptionFile(Exception exception, string exceptionFilePath)
        {
            // The file name uses local time with a 12-hour hh field and ten-thousandths of a
            // second. The TimeStamp element inside the file uses UTC.
            string tempFile = string.Format(CultureInfo.InvariantCulture, exceptionFilePath, DateTime.Now.ToString("yyyy-MM-ddThh.mm.ss.ffff", CultureInfo.InvariantCulture));

            var writer = System.Xml.XmlWriter.Create(tempFile);
            if (writer != null)
            {
                writer.WriteStartDocument();
                writer.WriteStartElement("ExceptionLog");

                writer.WriteStartElement("TimeStamp");
                writer.WriteValue(DateTime.UtcNow);
                writer.WriteEndElement(); // End TimeStamp

                writer.WriteStartElement("Exception");
                WriteException(exception, writer);
                writer.WriteEndElement(); // End Exception

                // dump information about #plugins
                writer.WriteStartElement("PluginInformation");
                // Each plugin list has its own try, so a failure reading regular plugins still
                // lets platform plugins be written.
                try
                {
                    if (Application.Application.LoadedPlugins != null)
                    {
                        foreach (var plugin in Application.Application.LoadedPlugins)
                        {
                            if (plugin == null) continue;
                            var type = plugin.GetType();
                            if (type == null) continue;

                            // Plugins whose assembly is in the exclusion list are skipped unless
                            // the configuration asks for all types. Only IPlugin instances get a
                            // LicensesOK attribute.
                            if (ClientApplicationConfiguration.IncludeAllPluginTypesInExceptionLog ||
                                !_negativListOfAssembliesToDump.Contains(type.Module.Assembly.ManifestModule.Name))
                            {
                                writer.WriteStartElement("Plugin");
                                writer.WriteAttributeString("Type", type.FullName);
                                writer.WriteAttributeString("File", type.Module.Assembly.ManifestModule.Name);
                                var iPlugin = plugin as IPlugin;
                                if (iPlugin != null) writer.WriteAttributeString("LicensesOK", iPlugin.PluginLicenseOk.ToString());
                                writer.WriteEndElement();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }

                try
                {
                    if (Application.Application.LoadedPlatformPlugins != null)
                    {
                        foreach (var plugin in Application.Application.LoadedPlatformPlugins)
                        {
                            if (plugin == null) continue;
                            var type = plugin.GetType();
                            if (type == null) continue;

                            if (ClientApplicationConfiguration.IncludeAllPluginTypesInExceptionLog ||
                                !_negativListOfAssembliesToDump.Contains(type.Module.Assembly.ManifestModule.Name))
                            {
                                writer.WriteStartElement("PlatformPlugin");
                                writer.WriteAttributeString("Type", type.FullName);
                                writer.WriteAttributeString("File", type.Module.Assembly.ManifestModule.Name);
                                writer.WriteEndElement();
                            }
                        }
                    }
                }
                catch (Exception)
                {
                }
                writer.WriteEndElement(); // End pluginInformation

                writer.WriteEndElement(); // End ExceptionLog
                writer.WriteEndDocument();
                writer.Flush();
                writer.Close();
            }

            return tempFile;
        }

        /// <summary>
        /// Recursive. The inner exception is written first as a nested InnerException element,
        /// followed by this exception's own fields, so the innermost exception is the deepest
        /// element. Null message, source and stack trace are written as empty strings.
        /// </summary>
        private static void WriteException(Exception exception, System.Xml.XmlWriter writer)
        {
            if (exception.InnerException != null)
            {
                writer.WriteStartElement("InnerException");
                WriteException(exception.InnerException, writer);
                writer.WriteEndElement();
            }

            writer.WriteStartElement("ExceptionType");
            writer.WriteValue(exception.GetType().FullName);
            writer.WriteEndElement();

            writer.WriteStartElement("Message");
            writer.WriteValue(exception.Message ?? "");
            writer.WriteEndElement();

            writer.WriteStartElement("Source");
            writer.WriteValue(exception.Source ?? "");
            writer.WriteEndElement();

            writer.WriteStartElement("StackTrace");
            writer.WriteValue(exception.StackTrace ?? "");
            writer.WriteEndElement();
        }

        #endregion Exceptions

        /// <summary>
        /// Backing delegates for the explicit interface events. They are changed only under
        /// _addRemoveEventHandlerLock and invoked by the window event handlers.
        /// </summary>
        private EventHandler _locationChanged;
        private EventHandler _sizeChanged;
        private CancelEventHandler _cancelEventHandler;
        private EventHandler _activated;
        private EventHandler _deactivated;

        /// <summary>
        /// Only Control instances are accepted, and any other value leaves the grid unchanged. The
        /// grid is cleared first so that it holds exactly one child.
        /// </summary>
        void IApplicationView.SetMainControl(object mainUiControl)
        {
            if (mainUiControl is Control control)
            {
                _mainGrid.Children.Clear();
                _mainGrid.Children.Add(control);
            }
        }

        void IApplicationView.SetMinimumSize(double width, double height)
        {
            MinWidth = width;
            MinHeight = height;
        }

        /// <summary>
        /// Returns true when the close was cancelled. This relies on Window.Close raising Closing,
        /// and so updating _closeCancelled, before it returns.
        /// </summary>
        bool IApplicationView.Close()
        {
            Close();
            return _closeCancelled;
        }

        /// <summary>
        /// Button options are applied before Show so the window first appears with the configured
        /// title bar.
        /// </summary>
        void IApplicationView.ShowMainWindow()
        {
            UpdateTitleBarButtonsState();
            Show();
        }

        void IApplicationView.Activate()
        {
            // Activation is routed through the window's dispatcher so callers on other threads can
            // use it.
            Dispatcher.BeginInvokeOrCall(() => Activate());
        }

        /// <summary>
        /// A stored value only; setting it does not change the window's own Title.
        /// </summary>
        string IApplicationView.Title { get; set; }
        string VideoOS.UI.Common.IApplicationView.Name => Name;

        double VideoOS.UI.Common.IApplicationView.Top
        {
            get => Top;
            set => Top = value;
        }

        double VideoOS.UI.Common.IApplicationView.Left
        {
            get => Left;
            set => Left = value;
        }

        double VideoOS.UI.Common.IApplicationView.Width
        {
            get => Width;
            set => Width = value;
        }

        double VideoOS.UI.Common.IApplicationView.Height
        {
            get => Height;
            set => Height = value;
        }

        /// <summary>
        /// Delegates to GetRestoreBounds inherited from the base window class.
        /// </summary>
        Rect IApplicationView.GetRestoreBounds()
        {
            return GetRestoreBounds();
        }
    }
}
