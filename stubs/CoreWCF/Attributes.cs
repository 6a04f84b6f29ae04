// Stand-in for the CoreWCF server library, which is not served here: the contract attributes
// that the shared IService / IClient carry. It records what it is given and speaks no protocol.
using System;

namespace CoreWCF
{
    public enum SessionMode
    {
        Allowed,
        Required,
        NotAllowed
    }

    [AttributeUsage(AttributeTargets.Interface | AttributeTargets.Class, Inherited = false)]
    public sealed class ServiceContractAttribute : Attribute
    {
        public SessionMode SessionMode { get; set; }

        public Type CallbackContract { get; set; }
    }

    [AttributeUsage(AttributeTargets.Method)]
    public sealed class OperationContractAttribute : Attribute
    {
        public bool IsOneWay { get; set; }
    }
}
