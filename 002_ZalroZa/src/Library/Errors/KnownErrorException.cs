/*
 * Exception for errors the plugin can explain: it carries an optional description beside the
 * message, empty by default, which subclasses may override.
 */
using System;

namespace ZalroZa.Library.Errors
{
    public class KnownErrorException : Exception
    {
        protected string _Description = "";
        public virtual string Description {
            get {
                return _Description;
            }
        }
        public KnownErrorException(string message, string description = "") : base(message)
        {
            _Description = description;
        }
    }
}
