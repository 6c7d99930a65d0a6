/*
 * Defines a sealed exception type derived from SharpZipLib's base exception, offering the usual
 * empty, message and inner-exception constructors.
 */
using System;
using ICSharpCode.SharpZipLib;

[Serializable]
public sealed class SerializableFailureException : SharpZipBaseException
{
    public SerializableFailureException()
    {
    }

    public SerializableFailureException(string message) : base(message)
    {
    }

    public SerializableFailureException(string message, Exception innerException) : base(message, innerException)
    {
    }

    /// <summary>
    /// Runtime serialization calls this to rebuild the exception, handing the stored state to the
    /// base constructor.
    /// </summary>
    protected SerializableFailureException(System.Runtime.Serialization.SerializationInfo info, System.Runtime.Serialization.StreamingContext context) : base(info, context)
    {
    }
}
