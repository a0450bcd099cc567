namespace VideoOS.RemoteClient.Application.Common.Plugin
{
    /// <summary>
    /// A client plugin, loaded from the plugins folder.
    /// </summary>
    public interface IPlugin
    {
        bool PluginLicenseOk { get; }
    }
}
