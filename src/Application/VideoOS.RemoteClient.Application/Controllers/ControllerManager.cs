/*
 * Groups the controllers: product resources come from the shared singleton, while each manager
 * makes its own ApplicationController.
 */
namespace VideoOS.RemoteClient.Application.Controllers
{
    /// <summary>
    /// Holds the application's controllers.
    /// </summary>
    public class ControllerManager
    {
        public static OemResourceController OemResourceController => OemResourceController.Instance;

        public ApplicationController ApplicationController { get; } = new ApplicationController();
    }
}
