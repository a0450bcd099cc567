extern alias Client;

using System.IO;
using System.Runtime.InteropServices;
using Autofac;
using VideoOS.RemoteClient.Application.Common;
using VideoOS.RemoteClient.Application.Controllers;
using VideoOS.RemoteClient.Application.Management;
using VideoOS.RemoteClient.Application.UI.SmartMap;
using VideoOS.UI.Common.Controllers;
using VideoOS.UI.Common.IoC.DoNotUse;
using VideoOS.UI.Common.Managers;
using VideoOS.UI.Common.WPF.Utils.MvvmHelpers;
using Client::VideoOS.RemoteClient.MainApp;
using Xunit;

namespace Tests
{
    /// <summary>
    /// The Smart Client's classes that are not WPF.
    /// </summary>
    public class SmartClientTests
    {
        private static readonly string ProductName = ControllerManager.OemResourceController.ProductNameString;

        [Fact]
        public void ARenderThreadExceptionForcesTheDedicatedProcessorOnceThenCannotBeCorrected()
        {
            string setting = ApplicationDataPath.BuildApplicationDataFilePath("ForceDedicatedGraphicsProcessor.txt");
            File.Delete(setting);
            COMException renderThreadException = new COMException("UCEERR_RENDERTHREADFAILURE", -2003303418) { Source = "PresentationCore" };

            Assert.Equal("", DedicatedGraphicsProcessorHelper.HandleRenderThreadException(new COMException("UCEERR_RENDERTHREADFAILURE")));
            Assert.False(File.Exists(setting));

            Assert.Equal(string.Format(Strings.RenderThreadExceptionAutoCorrected, ProductName), DedicatedGraphicsProcessorHelper.HandleRenderThreadException(renderThreadException));
            Assert.Equal("True", File.ReadAllText(setting));

            Assert.Equal(string.Format(Strings.RenderThreadExceptionUnhandled, ProductName), DedicatedGraphicsProcessorHelper.HandleRenderThreadException(renderThreadException));
            File.Delete(setting);
        }

        [Fact]
        public void TheContainerResolvesWhatAppRegisters()
        {
            ViewLocator viewLocator = new ViewLocator();
            AutofacContainer.AddModules(new MainAppModules());
            DependencyRegistrations.OnAppStartup(new ViewLocatorController(viewLocator));

            Assert.IsType<ResourceManager>(AutofacContainer.Container.Resolve<IResourceManager>());
            ISmartMapControlFactory smartMapControlFactory = AutofacContainer.Container.Resolve<ISmartMapControlFactory>();
            Assert.False(smartMapControlFactory.CanCreate);
            Assert.Null(smartMapControlFactory.Create(null));

            AutofacContainer.Container.Resolve<IViewLocatorController>().AddEntry(typeof(string), typeof(int));
            ViewLocatorEntry entry = Assert.Single(viewLocator.ViewLocatorEntries);
            Assert.Equal((typeof(string), typeof(int), null), (entry.ViewModelType, entry.ViewType, entry.Context));
        }
    }
}
