/*
 * Exception carrying only a message and optional inner exception; adds no behaviour.
 */
using System;

namespace ZalroZa.Exceptions
{
    public class FailGeometryException : Exception
{
    public FailGeometryException(string message) : base(message) { }
    public FailGeometryException(string message, Exception innerException) : base(message, innerException) { }
}
}
