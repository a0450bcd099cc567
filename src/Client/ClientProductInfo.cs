using VideoOS.UI;
using VideoOS.UI.WPF;

namespace VideoOS.Configuration
{
    internal abstract class ClientProductInfo
    {
        public const string AssemblyTitle = "VideoOS";
    }
}
