using CoreWCF;

namespace ZalroZa.CoreWCFCommonLib.WCFInterfaces {
    /// <summary>
    /// Callbacks are one-way, so the server never waits for a client reply.
    /// </summary>
    public interface IClient
    {
        [System.ServiceModel.OperationContract(IsOneWay = true)]
        [OperationContract(IsOneWay = true)] // Change the contract so the operation is a one-way operation
        public void SendCallbackMessage(string message);
    }

}
