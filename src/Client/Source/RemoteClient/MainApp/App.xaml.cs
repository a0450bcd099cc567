/*
 * Starts the WPF client. It first checks the Windows version and applies the saved
 * graphics-processor setting, then registers dependencies and reads the command-line arguments.
 * With neither -CreatePlayer nor -help it opens the main window. Otherwise it runs as a console
 * tool that prints help or builds an offline player, polling its progress until it finishes or
 * Ctrl+C cancels it, and then exits with a status code. A helper stores a flag file that forces
 * the dedicated graphics processor after a render-thread failure, and an Autofac module registers
 * the resource manager and a smart map factory that creates nothing.
 */
using System;
using System.Globalization;
using System.IO;
using System.Runtime.InteropServices;
using System.Security;
using System.Threading;
using System.Windows;
using System.Windows.Interop;

using Microsoft.Win32;

using VideoOS.RemoteClient.Application;
using VideoOS.RemoteClient.Application.Common;
using VideoOS.RemoteClient.Application.Controllers;
using VideoOS.RemoteClient.Application.Controllers.Workroom;
using VideoOS.RemoteClient.Application.Data.Export.Job.ExportTasks;
using VideoOS.RemoteClient.Application.Managers.Offline.ViewerBuilder;
using VideoOS.RemoteClient.Application.Management;
using VideoOS.RemoteClient.Application.UI.SmartMap;
using VideoOS.UI.Common.WPF.Utils.MvvmHelpers;
using VideoOS.RemoteClient.UI.Login;
using VideoOS.UI.Common.IoC.DoNotUse;

using Autofac;

using CommandLine = VideoOS.Utilities.CommandLine.Arguments;

using Syncfusion.Licensing;

using VideoOS.UI.Common.Managers;


namespace VideoOS.RemoteClient.MainApp
{
	/// <summary>
	/// Interaction logic for App.xaml
	/// </summary>
	public partial class App : System.Windows.Application
	{
		/// <summary>
		/// Assigned only in OnStartup, after the OS check and dependency setup, so UILess and any
		/// other reader see null before that point.
		/// </summary>
		internal static CommandLine Args;

		/// <summary>
		/// Initializes a new instance of the <see cref="App"/> class.
		/// </summary>
		public App()
		{
			// Syncfusion license key registration
			SyncfusionLicenseProvider.RegisterLicense("YOUR_SYNCFUSION_LICENSE_KEY");
		}

		/// <summary>
		/// Volatile because the Ctrl+C handler sets it on a different thread from the polling loop
		/// that reads it.
		/// </summary>
		private volatile bool _isCanceled;

		/// <summary>
		/// True when -CreatePlayer or -help is present, even with no value. These runs never open a
		/// window and exit as soon as their console work ends.
		/// </summary>
		private bool UILess
		{
			get
			{
				// If this is a player creation, this is a UILess application
				if (Args["CreatePlayer"] != null)
				{
					return true;
				}

				if (Args["help"] != null)
				{
					return true;
				}

				// else
				return false;
			}
		}

		/// <summary>
		/// Raises the <see cref="E:System.Windows.Application.Startup"/> event.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.StartupEventArgs"/> that contains the event data.</param>
		protected override void OnStartup(StartupEventArgs e)
		{
			base.OnStartup(e);

			// Check Windows compatibility.
			if (WindowsVersion() < new Version("10.0"))
			{
				// On Windows older than 10.0 the dialog is shown and the process stops with exit
				// code 10 before any other setup runs.
				UnsupportedOS notification = new UnsupportedOS(string.Format(CultureInfo.CurrentCulture, Strings.WindowsVersionMissmatchText, OemResourceController.Instance.ProductNameString));
				notification.ShowDialog();
				Environment.ExitCode = 10; // Unsupported
				Environment.Exit(Environment.ExitCode);
			}

			// Read if dedicated graphics processor should be forced.
			DedicatedGraphicsProcessorHelper.Init();

			// Try create view locator.
			ViewLocator viewLocator = (ViewLocator)TryFindResource("TheViewLocator");
			if (viewLocator == null)
			{
				throw new InvalidOperationException("Could not find view locator.");
			}

			// The module registrations are added before the startup registrations run, so the
			// types in MainAppModules are set up first.
			AutofacContainer.AddModules(new MainAppModules());
			DependencyRegistrations.OnAppStartup(new ViewLocatorController(viewLocator));

			// Read arguments.
			Args = new CommandLine(e.Args);

			// Depending on arguments this is UILess or not
			if (!UILess)
			{
				MainWindow mainWindow = new MainWindow();
				mainWindow.Start();
			}

			else
			{
				// Every console path ends in the finally block, which frees the console and ends
				// the process with Environment.ExitCode.
				try
				{
					// Connect the console window and attach the standard output stream.
					if (!NativeMethods.AttachConsole(-1))
					{
						// AttachConsole(-1) attaches to the console of the parent process, such as
						// the shell that started the client. If that fails, a new console window
						// is created so the output still appears somewhere.
						NativeMethods.AllocConsole();
					}
					Console.WriteLine();

					// Show the help
					if (Args["help"] != null)
					{
						// -help wins over every other argument, so "-CreatePlayer -help" only
						// prints the long help.
						ShowHelp(true);
					}
					else if (Args["OutputPath"] == null)
					{
						Console.WriteLine("ERROR: Argument '-OutputPath = OUTPUT_PATH' is required");
						// With -CreatePlayer but no -OutputPath, only the short usage lines are
						// printed and no player is built.
						ShowHelp(false);
					}
					//// Create player
					else
					{
						Console.WriteLine("Create Player is started.");

						Console.CancelKeyPress += Console_CancelKeyPress;

						string outputPath = Args["OutputPath"];

						ViewerBuilder viewerBuilder = new ViewerBuilder(
							outputPath,
							ExportJobData.ExportXProtectFilesDirectoryName,
							new System.Collections.Generic.List<IFileMappingExporter>(),
							false,
							false,
							true);
						// The build runs in the background while this thread polls it every 100
						// ms. The loop ends when State reaches Finished or when Ctrl+C sets the
						// cancel flag.
						viewerBuilder.StartAsync();

						do
						{
							Thread.Sleep(100);

							if (_isCanceled)
							{
								viewerBuilder.Cancel();
								break;
							}

							// Setting CursorLeft to 0 puts the cursor back at the start of the
							// line, so each update overwrites the last one.
							Console.Write("Progress: " + viewerBuilder.Progress + "%");
							Console.CursorLeft = 0;

						}
						while (viewerBuilder.State != ViewerBuilder.ViewerBuilderState.Finished);

						// Spaces clear the last progress line before the final status is written
						// over it.
						Console.Write("                                       ");
						Console.CursorLeft = 0;
						if (viewerBuilder.State == ViewerBuilder.ViewerBuilderState.Finished)
						{
							Console.WriteLine("Progress: 100%");
							switch (viewerBuilder.Result)
							{
								case ViewerBuilder.ViewerBuilderResult.Ok:
									// Exit codes: 0 done, 1 failed, 2 canceled, 3 unknown outcome
									// or an exception, and 10 (set earlier) for an unsupported OS.
									Environment.ExitCode = 0; //SuccessfullyComplete
									Console.WriteLine("Done!");
									break;
								case ViewerBuilder.ViewerBuilderResult.Failed:
									Environment.ExitCode = 1; //Failed
									Console.WriteLine("Failed!");
									break;
								case ViewerBuilder.ViewerBuilderResult.Unknown:
									Environment.ExitCode = 3; //UnknownOutcome
									Console.WriteLine("Unknown outcome!");
									break;
							}
						}
						else if (viewerBuilder.State == ViewerBuilder.ViewerBuilderState.Canceled)
						{
							Environment.ExitCode = 2; //Canceled
							Console.WriteLine("Canceled");
						}
					}
					Console.CancelKeyPress -= Console_CancelKeyPress;
				}
				catch (Exception ce)
				{
					// Any exception while attaching the console or building the player is reported
					// with its message and mapped to exit code 3.
					Environment.ExitCode = 3; //UnknownOutcome
					Console.WriteLine("Failed! Error: " + ce.Message);
				}
				finally
				{
					try
					{
						NativeMethods.FreeConsole();
					}
					catch
					{
						// Just try.
					}
					// Environment.Exit ends the process here, so the Shutdown call after it is not
					// reached.
					Environment.Exit(Environment.ExitCode);
					Shutdown();
				}
			}
		}

		/// <summary>
		/// The usage lines are always printed. The per-argument descriptions are added only when
		/// longFormat is true, which happens for an explicit -help.
		/// </summary>
		private void ShowHelp(bool longFormat)
		{
			Console.WriteLine("usage: client.exe -help");
			Console.WriteLine("\t\tShow the help.");
			Console.WriteLine("usage: client.exe -CreatePlayer -OutputPath=OUTPUT_PATH");
			Console.WriteLine("\t\tCreates a client for offline use at a specified output path.");
			Console.WriteLine("usage: client.exe -ServerAddress=SERVER_ADDRESS [-AuthenticationType=AUTH_TYPE] [-UserName=USER_NAME] [-Password=PASSWORD]");
			Console.WriteLine($"\t\tStarts a client and logs in to the SERVER_ADDRESS using USER_NAME, PASSWORD and AUTH_TYPE.");
			Console.WriteLine("usage: client.exe -Script=SCRIPT_FILE");
			Console.WriteLine($"\t\tStarts a client with a script file.");
			Console.WriteLine("usage: client.exe -ProjectFile[=PROJECT_FILE]");
			Console.WriteLine($"\t\tStarts a client for offline use. If a project file is specified, this will open.");
			Console.WriteLine();
			if (longFormat)
			{
				Console.WriteLine("-help");
				Console.WriteLine("\t\tShow this help.");
				Console.WriteLine("-CreatePlayer");
				Console.WriteLine("\t\tCreates a client for offline use at the given destination.");
				Console.WriteLine("-OutputPath=OUTPUT_PATH");
				Console.WriteLine("\t\tThe path where the client for offline use is placed.");
				Console.WriteLine("-ServerAddress=SERVER_ADDRESS");
				Console.WriteLine($"\t\tThe URL of the server which will be connected to.");
				Console.WriteLine("-AuthenticationType=AUTH_TYPE");
				Console.WriteLine($"\t\tAuthentication type to log in with. There are three possible methods: WindowsDefault (Windows authentication (Current User)), Windows (Windows authentication) and Simple (Basic authentication). The default is WindowsDefault.");
				Console.WriteLine("-UserName=USER_NAME");
				Console.WriteLine($"\t\tThe user name to log in with. This is only relevant for Windows and Basic authentication.");
				Console.WriteLine("-Password=PASSWORD");
				Console.WriteLine($"\t\tThe password to log in with. This is only relevant for Windows and Basic authentication.");
				Console.WriteLine("-Script=SCRIPT_FILE");
				Console.WriteLine($"\t\tThe path to an .scs script file.");
				Console.WriteLine("-ProjectFile[=PROJECT_FILE]");
				Console.WriteLine($"\t\tThe path to an .scp project file.");
			}
		}

		/// <summary>
		/// Setting e.Cancel stops Ctrl+C from killing the process, so the polling loop can see the
		/// flag and cancel the builder itself.
		/// </summary>
		private void Console_CancelKeyPress(object sender, ConsoleCancelEventArgs e)
		{
			_isCanceled = true;
			e.Cancel = true;
		}

		/// <summary>
		/// Provides a synchronous event handler for loading navigation-based content for the Application object.
		/// </summary>
		/// <param name="e">A <see cref="T:System.Windows.Navigation.NavigationEventArgs"/> that contains the event data.</param>
		/// <exception cref="T:System.InvalidOperationException">
		/// The object referenced by <see cref="P:System.Windows.Application.MainWindow"/> is already hosting content.
		/// </exception>
		protected override void OnLoadCompleted(System.Windows.Navigation.NavigationEventArgs e)
		{
			base.OnLoadCompleted(e);
		}

		/// <summary>
		/// Uses the registry version when it can be read, and otherwise Environment.OSVersion. If
		/// both fail it returns int.MaxValue.0, which is never below 10.0, so the OS check passes.
		/// </summary>
		private Version WindowsVersion()
		{
			Version notSupportedRecognized = new Version(int.MaxValue, 0);
			Version registryVersion = TryGetVersionFromRegistry();
			if (registryVersion is not null)
			{
				return registryVersion;
			}

			try
			{
				return Environment.OSVersion.Version;
			}
			catch
			{
				// Do not crash just because of this.
				// return a high number that will make the compatibility check succeed.
				return notSupportedRecognized;
			}
		}

		/// <summary>
		/// Reads the major and minor numbers from registry values first. For example, major 10,
		/// minor 0 and a build string "19045" give 10.0.19045, which is not below 10.0. Without a
		/// parsable build it returns major.minor. Without the major and minor values it parses the
		/// CurrentVersion string, where "6.3" gives 6.3 and fails the check. Any exception, or no
		/// usable value, gives null.
		/// </summary>
		private static Version TryGetVersionFromRegistry()
		{
			try
			{
				using (RegistryKey key = Registry.LocalMachine.OpenSubKey("SOFTWARE\\Microsoft\\Windows NT\\CurrentVersion"))
				{
					if (key is not null)
					{
						object majorVersion = key.GetValue("CurrentMajorVersionNumber");
						object minorVersion = key.GetValue("CurrentMinorVersionNumber");
						if (majorVersion is not null && minorVersion is not null)
						{
							int major = Convert.ToInt32(majorVersion, CultureInfo.InvariantCulture);
							int minor = Convert.ToInt32(minorVersion, CultureInfo.InvariantCulture);
							object buildValue = key.GetValue("CurrentBuildNumber");
							if (buildValue is not null && int.TryParse(buildValue.ToString(), NumberStyles.Integer, CultureInfo.InvariantCulture, out int build))
							{
								return new Version(major, minor, build);
							}
							return new Version(major, minor);
						}
						object versionObj = key.GetValue("CurrentVersion");
						if (versionObj is not null && Version.TryParse(versionObj.ToString(), out Version parsed))
						{
							return parsed;
						}
					}
				}
			}
			catch (SecurityException)
			{
			}
			catch (UnauthorizedAccessException)
			{
			}
			catch (Exception)
			{
			}
			return null;
		}
	}


	/// <summary>
	/// DedicatedGraphicsProcessorHelper helper class to be able to 
	/// force Remote Client to run on dedicated graphics processor
	/// instead of integrated if not Optimus (Nvidia) Technology 
	/// has been configured correctly.
	/// </summary>
	internal class DedicatedGraphicsProcessorHelper
	{
		/// <summary>
		/// The flag file holds a boolean as text and sits in the application data folder, so it
		/// remains between runs.
		/// </summary>
		private static readonly string ForceDedicatedGraphicsProcessorFilePath = ApplicationDataPath.BuildApplicationDataFilePath("ForceDedicatedGraphicsProcessor.txt");

		/// <summary>
		/// Checks if exception is of type render thread exception.
		/// </summary>
		public static bool IsRenderThreadException(Exception exception)
		{
			// A render-thread failure must be a COMException whose Source is PresentationCore and
			// that matches either the given HResult or the UCEERR_RENDERTHREADFAILURE message
			// text.
			return (exception is COMException && exception.Source is "PresentationCore" && (exception.HResult == -2003303418 || exception.Message.Contains("UCEERR_RENDERTHREADFAILURE")));
		}

		/// <summary>
		/// Write ForceDedicatedGraphicsProcessor config file.
		/// </summary>
		public static string HandleRenderThreadException(Exception exception)
		{
			// Returns an empty string for any other exception, so callers can treat an empty
			// result as not handled here.
			string message = string.Empty;

			if (IsRenderThreadException(exception))
			{
				// Any readable setting, true or false, means a choice was already made, so the
				// file is left alone and the unhandled message is returned. A missing or
				// unparsable file is overwritten with true, and the message says it was corrected.
				if (ReadForceDedicatedGraphicsProcessorSetting() != null)
				{
					message = string.Format(CultureInfo.CurrentCulture, Strings.RenderThreadExceptionUnhandled, OemResourceController.Instance.ProductNameString);
				}
				else
				{
					WriteForceDedicatedGraphicsProcessorSetting(true);
					message = string.Format(CultureInfo.CurrentCulture, Strings.RenderThreadExceptionAutoCorrected, OemResourceController.Instance.ProductNameString);
				}
			}

			return message;
		}

		/// <summary>
		/// Initialize DedicatedGraphicsProcessorHelper.
		/// </summary>
		public static void Init()
		{
			// Only an explicit true counts. When the file is missing or unreadable, nothing is
			// loaded. It runs during startup before the main window is created. The matching
			// 64-bit or 32-bit library is loaded, and load errors are ignored.
			if (ReadForceDedicatedGraphicsProcessorSetting() == true)
			{
				try
				{
					if (Environment.Is64BitProcess)
					{
						NativeMethods.LoadNvApi64();
					}
					else
					{
						NativeMethods.LoadNvApi32();
					}
				}
				catch
				{
					// Just try.
				}
			}
		}

		/// <summary>
		/// Read ForceDedicatedGraphicsProcessor config file.
		/// </summary>
		private static bool? ReadForceDedicatedGraphicsProcessorSetting()
		{
			bool? force;
			try
			{
				if (File.Exists(ForceDedicatedGraphicsProcessorFilePath) == false)
				{
					return null;
				}

				string content = File.ReadAllText(ForceDedicatedGraphicsProcessorFilePath);
				// Convert.ToBoolean accepts only "True" or "False", ignoring case and surrounding
				// white space. Any other text throws and is read as null.
				force = Convert.ToBoolean(content, CultureInfo.InvariantCulture);
			}
			catch (Exception)
			{
				return null;
			}

			return force;
		}

		/// <summary>
		/// Write ForceDedicatedGraphicsProcessor config file.
		/// </summary>
		private static void WriteForceDedicatedGraphicsProcessorSetting(bool? force)
		{
			try
			{
				// A null value writes an empty file, which
				// ReadForceDedicatedGraphicsProcessorSetting then reads as null. Write errors are
				// ignored.
				File.WriteAllText(ForceDedicatedGraphicsProcessorFilePath, force is null ? string.Empty : Convert.ToString(force, CultureInfo.InvariantCulture));
			}
			catch (Exception)
			{
				// Just try to not crash
			}
		}
	}

	/// <summary>
	/// The autofac module where the application modules and dependencies are registered.
	/// </summary>
	internal class MainAppModules : Module
	{
		/// <summary>
		/// Load the module.
		/// </summary>
		/// <param name="builder"></param>
		protected override void Load(ContainerBuilder builder)
		{
			// Both registrations are single instances, so the whole container shares one resource
			// manager and one smart map factory.
			builder.RegisterType<ResourceManager>().As<IResourceManager>().SingleInstance();

			builder.RegisterType<FallbackSmartMapControlFactory>().As<ISmartMapControlFactory>().SingleInstance();
		}

		/// <summary>
		/// Create always returns null and CanCreate is never assigned, so it reads false and
		/// callers get no smart map control from this factory.
		/// </summary>
		private class FallbackSmartMapControlFactory : ISmartMapControlFactory
		{
			public ISmartMapControl Create(IWorkroom workroom)
			{
				return null;
			}

			public bool CanCreate { get; }
		}
	}
}
