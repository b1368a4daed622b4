/*
 * Exception type that shadows System.Exception within namespace e. Its constructors pass the
 * message, inner exception or serialization data straight to the base.
 */
using System;
using System.Runtime.Serialization;

namespace e;

[Serializable]
internal class Exception : System.Exception
{
    protected Exception(SerializationInfo info, StreamingContext context)
        : base(info, context)
    {
    }

    public Exception(string message, System.Exception innerException)
        : base(message, innerException)
    {
    }

    public Exception(string message)
        : base(message)
    {
    }
}
