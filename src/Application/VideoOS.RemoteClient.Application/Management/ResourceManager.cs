/*
 * An IResourceManager implementation that adds no members of its own.
 */
using VideoOS.UI.Common.Managers;

namespace VideoOS.RemoteClient.Application.Management
{
    public class ResourceManager : IResourceManager
    {
    }
}
