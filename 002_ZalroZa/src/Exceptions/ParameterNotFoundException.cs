/*
 * Exception carrying only a message and optional inner exception; adds no behaviour.
 */
using System;

namespace ZalroZa.Exceptions
{
    public class ParameterNotFoundException : Exception
{
    public ParameterNotFoundException(string message) : base(message) { }
    public ParameterNotFoundException(string message, Exception innerException) : base(message, innerException){ }
}
}
