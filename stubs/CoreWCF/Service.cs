// Stand-in for the CoreWCF server library, which is not served here: the service attributes,
// bindings and the operation context of a call. It records what is registered and speaks no
// protocol; the current operation context is the one a caller sets.
using System;

namespace CoreWCF
{
    public enum InstanceContextMode
    {
        PerSession,
        PerCall,
        Single
    }

    [AttributeUsage(AttributeTargets.Class)]
    public sealed class ServiceBehaviorAttribute : Attribute
    {
        public InstanceContextMode InstanceContextMode { get; set; }
    }

    public class NetHttpBinding : Channels.Binding
    {
        public NetHttpBinding(Channels.BasicHttpSecurityMode securityMode)
        {
            SecurityMode = securityMode;
        }

        public Channels.BasicHttpSecurityMode SecurityMode { get; }

        public long MaxReceivedMessageSize { get; set; } = 65536;

        public int MaxBufferSize { get; set; } = 65536;

        public TimeSpan ReceiveTimeout { get; set; } = TimeSpan.FromMinutes(10);
    }

    /// <summary>
    /// The context of the call being served: it holds the channel back to the calling client.
    /// </summary>
    public class OperationContext
    {
        private readonly object _CallbackChannel;

        public OperationContext(object callbackChannel)
        {
            _CallbackChannel = callbackChannel;
        }

        public static OperationContext Current { get; set; }

        public T GetCallbackChannel<T>() => (T)_CallbackChannel;
    }
}

namespace CoreWCF.Channels
{
    public enum BasicHttpSecurityMode
    {
        None,
        Transport,
        Message,
        TransportWithMessageCredential,
        TransportCredentialOnly
    }

    public abstract class Binding
    {
    }
}

namespace CoreWCF.Description
{
    public interface IServiceBehavior
    {
    }

    public class ServiceMetadataBehavior : IServiceBehavior
    {
        public bool HttpGetEnabled { get; set; }

        public bool HttpsGetEnabled { get; set; }
    }

    public class UseRequestHeadersForMetadataAddressBehavior : IServiceBehavior
    {
    }
}
