using System.Windows.Media;
using System.Windows.Media.Imaging;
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

        /// <summary>
        /// The application's icon: a blank placeholder.
        /// </summary>
        public ImageSource ApplicationIcon => BitmapSource.Create(1, 1, 96, 96, PixelFormats.Bgra32, null, new byte[4], 4);
    }
}
