/*
 * Named exception type with the usual Exception constructors: none, a message, a message with an
 * inner exception, and the protected serialization constructor, each passing straight to the base
 * class.
 */
using System;
using System.Runtime.Serialization;

namespace TELTATRO.UI.Core.Exceptions
{
    public class CouldNotConnectException : Exception
    {
        public CouldNotConnectException()
        {
        }

        public CouldNotConnectException(string message) : base(message)
        {
        }

        public CouldNotConnectException(string message, Exception innerException) : base(message, innerException)
        {
        }

        protected CouldNotConnectException(SerializationInfo serializationInfo,
            StreamingContext streamingContext) : base(serializationInfo,
            streamingContext)
        {
        }
    }
}
