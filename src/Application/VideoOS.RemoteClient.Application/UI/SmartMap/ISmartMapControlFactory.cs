using VideoOS.RemoteClient.Application.Controllers.Workroom;

namespace VideoOS.RemoteClient.Application.UI.SmartMap
{
    public interface ISmartMapControlFactory
    {
        bool CanCreate { get; }

        ISmartMapControl Create(IWorkroom workroom);
    }

    public interface ISmartMapControl
    {
    }
}
