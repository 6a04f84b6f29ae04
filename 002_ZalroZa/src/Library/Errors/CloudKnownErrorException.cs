/*
 * Base for known errors whose text comes from a subclass: Message is redirected to the abstract
 * GetMessage, and Description to GetDescription, so the empty strings passed to the base
 * constructor are never what Message returns.
 */
namespace ZalroZa.Library.Errors
{
    internal abstract class CloudKnownErrorException : KnownErrorException
    {

        protected abstract string GetMessage();
        /// <summary>
        /// Not virtual, so a subclass cannot change what Description returns through this method.
        /// </summary>
        protected string GetDescription()
        {
            return "";
        }

        public override string Message
        {
            get
            {
                return GetMessage();
            }
        }

        public override string Description
        {
            get
            {
                return GetDescription();
            }
        }

        public CloudKnownErrorException() : base("", "") { }
        private CloudKnownErrorException(string message, string description) : base(message, description) { }
        private CloudKnownErrorException(string message) : base(message, "") { }
    }
}
