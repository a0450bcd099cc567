/*
 * Declares a non-instantiable holder for one constant assembly title string.
 */
using VideoOS.UI;

namespace VideoOS.Configuration
{
    internal abstract class ClientProductInfo
    {
        public const string AssemblyTitle = "VideoOS";
    }
}
