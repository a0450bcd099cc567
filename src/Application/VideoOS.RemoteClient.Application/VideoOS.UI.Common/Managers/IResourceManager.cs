namespace VideoOS.UI.Common.Managers
{
    public interface IResourceManager
    {
    }
}
