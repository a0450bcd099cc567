/*
 * An interface that declares no members.
 */
namespace VideoOS.RemoteClient.Application.Controllers.Workroom
{
    public interface IWorkroom
    {
    }
}
