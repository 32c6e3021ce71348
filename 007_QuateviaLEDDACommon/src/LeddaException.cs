using System;
using Quatevia.Common.Log;

namespace Quatevia.LEDDA.Common
{
    /// <summary>
    /// Defines the <see cref="LeddaException" />.
    /// </summary>
    public class LeddaException : Exception
    {

        /// <summary>
        /// Initializes a new instance of the <see cref="LeddaException"/> class.
        /// </summary>
        /// <param name="message">The message<see cref="string"/>.</param>
        /// <param name="innerException">The innerException<see cref="Exception"/>.</param>
        /// <param name="Context">The Context<see cref="string"/>.</param>
        public LeddaException(string message, Exception innerException, string Context)
            : base(message, innerException)
        {
            // Logging happens when the exception is constructed, not when it is thrown, so each
            // constructor call writes to the fatal log once, whether or not the instance is ever
            // thrown or caught.
            LogManager.fatal("message:" + message);
            LogManager.fatal("Context:" + Context);
            // Only the inner exception's stack trace is recorded, not its message or type; a stack
            // trace exists only once that exception has been thrown.
            LogManager.fatal("innerException StackTrace:" + innerException?.StackTrace);
        }


        /// <summary>
        /// Initializes a new instance of the <see cref="LeddaException"/> class.
        /// </summary>
        public LeddaException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LeddaException"/> class.
        /// </summary>
        /// <param name="message">The message<see cref="string"/>.</param>
        public LeddaException(string message)
            : base(message)
        {
            // This overload writes just the message, with no context or inner details.
            LogManager.fatal("message:" + message);

        }

        /// <summary>
        /// Initializes a new instance of the <see cref="LeddaException"/> class.
        /// </summary>
        /// <param name="message">The message<see cref="string"/>.</param>
        /// <param name="inner">The inner<see cref="Exception"/>.</param>
        public LeddaException(string message, Exception inner)
            : base(message, inner)
        {
            LogManager.fatal("message:" + message);
            // Same entries as the three-argument overload, minus the context line.
            LogManager.fatal("innerException StackTrace:" + inner?.StackTrace);

        }
    }
}
