/*
 * Exception carrying only a message and an optional inner exception, with no added state.
 */
using System;

namespace ZalroZa.Exceptions
{
    public class BoundingBoxNotFoundException : Exception
    {
        public BoundingBoxNotFoundException(string message) : base(message) { }

        public BoundingBoxNotFoundException(string message, Exception innerException) : base(message, innerException) { }
    }
}
