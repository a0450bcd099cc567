/*
 * On app startup, builds an Autofac access-control module around the given view locator controller
 * and passes it to AutofacContainer.AddModules.
 */
using Autofac;

using VideoOS.RemoteClient.AccessControl;

namespace VideoOS.RemoteClient.MainApp
{
	public static class DependencyRegistrations
    {
        public static void OnAppStartup(VideoOS.UI.Common.Controllers.IViewLocatorController viewLocatorController)
        {
            VideoOS.UI.Common.IoC.DoNotUse.AutofacContainer.AddModules(
                new AccessControlModule(viewLocatorController));
        }
    }
}
