/*
 * Option keys; each name is also looked up as its appSettings key.
 */
namespace VideoOS.RemoteClient.SharedComponent.Options
{
    public enum OptionId
    {
        TitleBarCloseXButton,
        EnableWindowMinimizeButton,
        EnableWindowMaximizeButton
    }
}
