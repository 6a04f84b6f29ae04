/*
 * Defines a duplex contract that both stacks read. Each attribute appears once for
 * System.ServiceModel and once for CoreWCF, and IClient is the callback side.
 */
using CoreWCF;

namespace ZalroZa.CoreWCFCommonLib.WCFInterfaces {
    [System.ServiceModel.ServiceContract(SessionMode = System.ServiceModel.SessionMode.Allowed, CallbackContract = typeof(IClient))]
    [ServiceContract(SessionMode = SessionMode.Allowed, CallbackContract = typeof(IClient))]
    public interface IService
    {
        /// <summary>
        /// Request-reply: the caller waits until the service finishes.
        /// </summary>
        [System.ServiceModel.OperationContract]
        [OperationContract]
        public void SendMessage(string message);

        /// <summary>
        /// One-way, so the caller gets no reply or fault back.
        /// </summary>
        [System.ServiceModel.OperationContract(IsOneWay = true)]
        [OperationContract(IsOneWay = true)]
        public void Connect();
    }

}
