/*
 * Holds the process-wide state of the client as statics (arguments, start-screen type,
 * controllers, plugins, usage tracking) and, per instance, drives one main window through
 * IApplicationView. A startup path reads: ShowSplashScreen puts up a borderless form, LoadPlugins
 * fills the two plugin lists and hands the platform definitions to the plugin manager, the
 * constructor sets ControllerManager, and Start titles the window, sets the start screen, closes
 * the splash and shows the window. On shutdown the window forwards Closing, which raises
 * ApplicationClosing with a cancellable argument, then Closed, which raises ApplicationClosed and
 * flushes telemetry.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.IO;
using System.Reflection;
using System.Windows.Forms;
using VideoOS.Platform;
using VideoOS.RemoteClient.Application.Common.Plugin;
using VideoOS.RemoteClient.Application.Controllers;
using VideoOS.RemoteClient.Application.MIP.Manager;
using VideoOS.UI.Common;
using VideoOS.Utilities.CommandLine;

namespace VideoOS.RemoteClient.Application
{
    /// <summary>
    /// The application that both programs' main windows drive.
    /// </summary>
    public class Application
    {
        /// <summary>
        /// Set by ShowSplashScreen and closed by Start; it stays null when no splash was shown,
        /// which is why Start closes it with ?. .
        /// </summary>
        private static Form _splashScreen;

        private readonly IApplicationView _view;

        /// <summary>
        /// Initializes a new instance of the <see cref="Application" /> class for the main window.
        /// </summary>
        public Application(IApplicationView view)
        {
            _view = view;
            // Each new Application replaces the static ControllerManager, so static readers see
            // the manager of the most recently constructed instance.
            ControllerManager = new ControllerManager();
        }

        public event CancelEventHandler ApplicationClosing;

        public event EventHandler ApplicationClosed;

        public event EventHandler LocationChanged;

        public static Arguments Arguments { get; set; }

        /// <summary>
        /// The type of the control that <see cref="Start" /> shows in the main window, if any.
        /// </summary>
        public static Type StartScreenType { get; set; }

        /// <summary>
        /// The controllers; null until an application is made.
        /// </summary>
        public static ControllerManager ControllerManager { get; private set; }

        public static UsageTrackingManager UsageTrackingManager { get; } = new UsageTrackingManager();

        public static List<IPlugin> LoadedPlugins { get; } = new List<IPlugin>();

        public static List<PluginDefinition> LoadedPlatformPlugins { get; } = new List<PluginDefinition>();

        public static void ShowSplashScreen()
        {
            _splashScreen = new Form
            {
                FormBorderStyle = FormBorderStyle.None,
                StartPosition = FormStartPosition.CenterScreen,
                ShowInTaskbar = false,
                Size = new System.Drawing.Size(560, 160)
            };
            _splashScreen.Controls.Add(new StartScreen.StartScreen());
            _splashScreen.Show();
            // Processes pending window messages so the splash paints before the caller goes on
            // with its startup work.
            System.Windows.Forms.Application.DoEvents();
        }

        /// <summary>
        /// Creates the plugins of every assembly in the plugins folder beside the program.
        /// </summary>
        public static void LoadPlugins()
        {
            string pluginsFolder = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, SCEnvironmentManager.MIPPluginsRootFolderName);
            if (Directory.Exists(pluginsFolder))
            {
                // Subfolders are searched too; an assembly that fails to load, or a constructor
                // that throws, ends LoadPlugins with that exception and SetPluginDefinitions is
                // not reached.
                foreach (string file in Directory.GetFiles(pluginsFolder, "*.dll", SearchOption.AllDirectories))
                {
                    foreach (Type type in Assembly.LoadFrom(file).GetExportedTypes())
                    {
                        // Abstract types, interfaces included, are skipped because Activator
                        // cannot create them; the rest need a public parameterless constructor,
                        // and a type that is both an IPlugin and a PluginDefinition goes only into
                        // LoadedPlugins because of the else.
                        if (type.IsAbstract)
                            continue;
                        if (typeof(IPlugin).IsAssignableFrom(type))
                            LoadedPlugins.Add((IPlugin)Activator.CreateInstance(type));
                        else if (typeof(PluginDefinition).IsAssignableFrom(type))
                            LoadedPlatformPlugins.Add((PluginDefinition)Activator.CreateInstance(type));
                    }
                }
            }

            // Runs even when the folder is missing, passing the empty list; the lists are never
            // cleared, so a second call would add every plugin again.
            Util.PluginManager.SetPluginDefinitions(LoadedPlatformPlugins);
        }

        public void Start()
        {
            _view.Title = ControllerManager.OemResourceController.ProductNameString;
            if (StartScreenType != null)
            {
                // The instance goes to the view untyped; the Windows Forms view casts it to
                // Control, so the type must be a parameterless Control there.
                _view.SetMainControl(Activator.CreateInstance(StartScreenType));
            }

            // Closing the splash right before showing the main window keeps something on screen
            // throughout startup.
            _splashScreen?.Close();
            _view.ShowMainWindow();
        }

        public void Closing(CancelEventArgs e) => ApplicationClosing?.Invoke(this, e);

        public void FireClosedEvent() => ApplicationClosed?.Invoke(this, EventArgs.Empty);

        /// <summary>
        /// ApplicationClosed handlers run before the flush, so exceptions they track are still
        /// sent.
        /// </summary>
        public void Closed()
        {
            FireClosedEvent();
            ShutdownControllerManager();
        }

        /// <summary>
        /// Only flushes the telemetry client; the controllers themselves are left as they are.
        /// </summary>
        public void ShutdownControllerManager() => UsageTrackingManager.Stop();

        public void ApplicationLocationChanged() => LocationChanged?.Invoke(this, EventArgs.Empty);
    }
}
