using Autofac;
using VideoOS.UI.Common.Controllers;

namespace VideoOS.RemoteClient.AccessControl
{
    /// <summary>
    /// Registers the view locator controller that access control adds its views with.
    /// </summary>
    public class AccessControlModule : Module
    {
        private readonly IViewLocatorController _viewLocatorController;

        public AccessControlModule(IViewLocatorController viewLocatorController)
        {
            _viewLocatorController = viewLocatorController;
        }

        protected override void Load(ContainerBuilder builder)
        {
            builder.RegisterInstance(_viewLocatorController).As<IViewLocatorController>();
        }
    }
}
