/*
 * Values an option setting can parse to; unset options read as True.
 */
namespace VideoOS.RemoteClient.Common.Definition
{
    public enum OptionAvailable
    {
        True,
        False
    }
}
