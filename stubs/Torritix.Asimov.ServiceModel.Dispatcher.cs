// Stand-in for the maker's Torritix.Asimov.ServiceModel.Dispatcher, which can't be had here:
// the one interface the framework's exceptions implement.
using System.ServiceModel;

namespace Torritix.Asimov.ServiceModel.Dispatcher
{
    /// <summary>
    /// An exception that the service layer turns into a fault for its caller.
    /// </summary>
    public interface IFaultException
    {
        FaultException ToFaultException();
    }
}
