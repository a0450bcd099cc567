using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using System.Xml.Linq;
using VideoOS.RemoteClient.Application.Common;
using VideoOS.RemoteClient.Application.Common.Plugin;
using VideoOS.RemoteClient.Application.Controllers;
using VideoOS.RemoteClient.Application.MIP.Manager;
using VideoOS.RemoteClient.Application.UI;
using VideoOS.RemoteClient.MainApp;
using VideoOS.RemoteClient.UI;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Remote Client's crash handling, run as a program of its own with this assembly as a plugin that throws.
    /// </summary>
    public class CrashTests
    {
        private static readonly string ProductName = ControllerManager.OemResourceController.ProductNameString;
        private static readonly string ExceptionsFolder = ApplicationDataPath.BuildCommonApplicationDataFilePath("Exceptions", "");

        private static string RunWithThrowingPlugin(Type exceptionType, out int exitCode)
        {
            string program = Path.Combine(Path.GetTempPath(), Path.GetRandomFileName());
            string plugins = Path.Combine(program, SCEnvironmentManager.MIPPluginsRootFolderName);
            Directory.CreateDirectory(plugins);
            foreach (string file in Directory.GetFiles(AppDomain.CurrentDomain.BaseDirectory))
                File.Copy(file, Path.Combine(program, Path.GetFileName(file)));
            File.Copy(typeof(ThrowingPlugin).Assembly.Location, Path.Combine(plugins, "ThrowingPlugin.dll"));

            ProcessStartInfo start = new ProcessStartInfo("mono", "RemoteClient.exe") { WorkingDirectory = program, UseShellExecute = false, RedirectStandardOutput = true };
            start.EnvironmentVariables[ThrowingPlugin.ExceptionVariable] = exceptionType.FullName;
            using (Process process = Process.Start(start))
            {
                bool exited = process.WaitForExit(60000);
                if (!exited)
                    process.Kill();
                Assert.True(exited);
                Directory.Delete(program, true);
                exitCode = process.ExitCode;
                return process.StandardOutput.ReadToEnd();
            }
        }

        [Fact]
        public void ACrashIsLoggedAndShownThenTheProgramExits()
        {
            string output = RunWithThrowingPlugin(typeof(InvalidOperationException), out int exitCode);

            string log = Directory.GetFiles(ExceptionsFolder, "ExceptionLog_*.xml").OrderBy(File.GetLastWriteTimeUtc).Last();
            XElement exception = XDocument.Load(log).Root.Element("Exception");
            Assert.Equal(typeof(TargetInvocationException).FullName, exception.Element("ExceptionType").Value);
            XElement inner = exception.Element("InnerException");
            Assert.Equal(typeof(InvalidOperationException).FullName, inner.Element("ExceptionType").Value);
            Assert.Equal(ThrowingPlugin.Message, inner.Element("Message").Value);
            Assert.Equal("Tests", inner.Element("Source").Value);
            Assert.Contains(nameof(ThrowingPlugin), inner.Element("StackTrace").Value);

            Assert.StartsWith(nameof(DialogUnhandledException), output);
            Assert.Contains(ThrowingPlugin.Message, output);
            Assert.Contains(log, output);
            Assert.Equal(255, exitCode); // -1
        }

        [Fact]
        public void ASecurityExceptionShowsTheSecurityLinesInstead()
        {
            string output = RunWithThrowingPlugin(typeof(System.Security.SecurityException), out int exitCode);

            Assert.DoesNotContain(nameof(DialogUnhandledException), output);
            Assert.Contains(string.Format(Strings.SecurityExceptionLine1, ProductName), output);
            Assert.Contains(string.Format(Strings.SecurityExceptionLine2, ProductName), output);
            Assert.Equal(255, exitCode);
        }

        [Fact]
        public void SavingALogKeepsTheTenNewest()
        {
            Directory.CreateDirectory(ExceptionsFolder);
            foreach (string file in Directory.GetFiles(ExceptionsFolder))
                File.Delete(file);
            string[] older = Enumerable.Range(0, 12).Select(i => Path.Combine(ExceptionsFolder, $"ExceptionLog_{i:D2}.xml")).ToArray();
            foreach (string file in older)
            {
                File.WriteAllText(file, "");
                Thread.Sleep(20);
            }

            MethodInfo saveException = typeof(MainForm).GetMethod("SaveException", BindingFlags.NonPublic | BindingFlags.Static);
            string log = (string)saveException.Invoke(null, new object[] { new Exception() });

            string[] kept = Directory.GetFiles(ExceptionsFolder);
            Assert.Equal(10, kept.Length);
            Assert.Equal(older.Skip(3).Append(log).OrderBy(file => file), kept.OrderBy(file => file));
        }
    }

    /// <summary>
    /// A plugin whose constructor throws the exception that the crash tests name. Before it throws, it starts a
    /// thread that writes what the crash dialog shows to the standard output and closes the dialog.
    /// </summary>
    public class ThrowingPlugin : IPlugin
    {
        internal const string ExceptionVariable = "THROWING_PLUGIN_EXCEPTION";
        internal const string Message = "The plugin failed.";

        public ThrowingPlugin()
        {
            new Thread(ReportAndCloseDialog) { IsBackground = true }.Start();
            throw (Exception)Activator.CreateInstance(Type.GetType(Environment.GetEnvironmentVariable(ExceptionVariable)), Message);
        }

        public bool PluginLicenseOk => true;

        private static void ReportAndCloseDialog()
        {
            Form dialog = null;
            SpinWait.SpinUntil(() => (dialog = RemoteClientTests.FindOpenForm(form => form.Modal && form.IsHandleCreated)) != null);
            dialog.Invoke(() =>
            {
                Console.WriteLine(dialog.GetType().Name);
                foreach (Control control in dialog.Controls)
                    Console.WriteLine(control.Text);
                foreach (FieldInfo field in dialog.GetType().GetFields(BindingFlags.NonPublic | BindingFlags.Instance).Where(field => field.FieldType == typeof(string)))
                    Console.WriteLine(field.GetValue(dialog));
                dialog.Close();
            });
        }
    }
}
