/*
 * A WCF service contract with one operation: no arguments, bool result.
 */
using System.ServiceModel;

namespace CyneRex.InterfacesLibrary
{
    [ServiceContract]
    public interface IWcfService
    {
        [OperationContract]
        bool IsAlive();
    }
}
