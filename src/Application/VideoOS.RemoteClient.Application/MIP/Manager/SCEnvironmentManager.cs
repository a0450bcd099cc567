/*
 * Holds the plugins folder name that Application.LoadPlugins looks for beside the program.
 */
namespace VideoOS.RemoteClient.Application.MIP.Manager
{
    public static class SCEnvironmentManager
    {
        public const string MIPPluginsRootFolderName = "MIPPlugins";
    }
}
