using VideoOS.Configuration;

namespace VideoOS.RemoteClient.Application.Controllers
{
    /// <summary>
    /// The product's name and images.
    /// </summary>
    public class OemResourceController
    {
        public static OemResourceController Instance { get; } = new OemResourceController();

        public string ProductNameString => AssemblyInfo.FullDescription;
    }
}
