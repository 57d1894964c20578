using System;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Exception that is thrown when attempted access to an internal settings property
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class InternalPropertyException : SettingsException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InternalPropertyException"/> class
        /// </summary>
        public InternalPropertyException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalPropertyException"/> class
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        public InternalPropertyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InternalPropertyException"/> class
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception
        /// </param>
        public InternalPropertyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates an instance of InternalPropertyException
        /// </summary>
        /// <param name="name">The internal property name</param>
        /// <returns>New instance of InternalPropertyException</returns>
        public static InternalPropertyException Create(Contract.Settings.SettingsName name)
        {
            // Raised for access to a property flagged internal; the message is fixed text around
            // the formatted name.
            return new InternalPropertyException(string.Format("Access to internal settings property \"{0}\" is denied", name));
        }
    }
}
