using System;
using System.Drawing;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Threading;
using System.Windows.Forms;
using VideoOS.RemoteClient.Application.Controllers;
using VideoOS.RemoteClient.UI;
using Xunit;
using RemoteClientApplication = VideoOS.RemoteClient.Application.Application;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Tests
{
    /// <summary>
    /// The Remote Client's jobs, started through <c>MainForm.Main</c> on a thread of its own (under Xvfb).
    /// </summary>
    public class RemoteClientTests
    {
        private static readonly string ProductName = ControllerManager.OemResourceController.ProductNameString;

        private MainForm _form;
        private RemoteClientApplication _application;
        private Thread _thread;

        private void Start(params string[] args)
        {
            MethodInfo main = typeof(MainForm).GetMethod("Main", BindingFlags.NonPublic | BindingFlags.Static);
            _thread = new Thread(() => main.Invoke(null, new object[] { args }));
            _thread.SetApartmentState(ApartmentState.STA);
            _thread.Start();
            Assert.True(SpinWait.SpinUntil(Started, 30000));
            _application = (RemoteClientApplication)typeof(MainForm).GetField("_application", BindingFlags.NonPublic | BindingFlags.Instance).GetValue(_form);
        }

        /// <summary>
        /// The open form that matches, if any; null also when the forms changed while they were read.
        /// </summary>
        internal static Form FindOpenForm(Func<Form, bool> match)
        {
            try
            {
                return System.Windows.Forms.Application.OpenForms.Cast<Form>().FirstOrDefault(match);
            }
            catch (InvalidOperationException)
            {
                return null;
            }
        }

        private bool Started()
        {
            _form = (MainForm)FindOpenForm(form => form is MainForm && form.IsHandleCreated);
            return _form?.Invoke(() => _form.Text == ProductName) is true;
        }

        private void CloseAndWait()
        {
            _form.Invoke(() => _form.Close());
            Assert.True(_thread.Join(30000));
        }

        [Fact]
        public void StartShowsTheCentredStartScreenTitledWithTheProductName()
        {
            Start("-Foo=bar");

            _form.Invoke(() =>
            {
                Rectangle screen = Screen.PrimaryScreen.WorkingArea;
                Assert.Equal(ProductName, _form.Text);
                Assert.Equal(new Size(1024, 668), _form.Size);
                Assert.Equal(new Point(screen.X + (screen.Width - 1024) / 2, screen.Y + (screen.Height - 668) / 2), _form.Location);
                Assert.False(_form.MaximizeBox);
                Assert.Equal(ProductName, Assert.IsType<VideoOS.RemoteClient.StartScreen.StartScreen>(Assert.Single(_form.Controls)).Text);
                Assert.Same(_form, Assert.Single(System.Windows.Forms.Application.OpenForms.Cast<Form>()));
            });
            Assert.Equal("bar", RemoteClientApplication.Arguments["Foo"]);
            CloseAndWait();
        }

        [Fact]
        public void HelpRequestHandsTheHelpUrlToTheHelpViewer()
        {
            string viewer = Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "help-viewer.sh");
            File.Delete(viewer + ".log");
            Environment.SetEnvironmentVariable("MONO_HELP_VIEWER", viewer);
            Start();

            // What F1 raises: the form's HelpRequested.
            MethodInfo onHelpRequested = typeof(Control).GetMethod("OnHelpRequested", BindingFlags.NonPublic | BindingFlags.Instance);
            _form.Invoke(() => onHelpRequested.Invoke(_form, new object[] { new HelpEventArgs(Point.Empty) }));

            Assert.True(SpinWait.SpinUntil(() => File.Exists(viewer + ".log"), 10000));
            Assert.Equal("https://help.northwind-vision.example/xprotect-smart-client/", File.ReadAllText(viewer + ".log").Trim());
            CloseAndWait();
        }

        [Fact]
        public void MovingTheWindowRaisesLocationChanged()
        {
            Start();
            bool raised = false;
            _application.LocationChanged += (sender, e) => raised = true;

            _form.Invoke(() => _form.Location = new Point(10, 20));

            Assert.True(raised);
            CloseAndWait();
        }

        [Fact]
        public void ClosingCanBeCancelledThenClosesAndEnds()
        {
            Start();
            bool closed = false;
            System.ComponentModel.CancelEventHandler cancel = (sender, e) => e.Cancel = true;
            _application.ApplicationClosing += cancel;
            _application.ApplicationClosed += (sender, e) => closed = true;

            _form.Invoke(() => _form.Close());
            Assert.True(_form.Invoke(() => _form.Visible) is true);
            Assert.False(closed);

            _application.ApplicationClosing -= cancel;
            CloseAndWait();
            Assert.True(closed);
        }
    }
}
