using System;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Exception that is thrown when an inactive settings properties is accessed
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class InactivePropertyException : SettingsException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="InactivePropertyException"/> class
        /// </summary>
        public InactivePropertyException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InactivePropertyException"/> class
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        public InactivePropertyException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="InactivePropertyException"/> class
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception
        /// </param>
        public InactivePropertyException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates an instance of InactivePropertyException
        /// </summary>
        /// <param name="name">The inactive property name</param>
        /// <returns>New instance of InactivePropertyException</returns>
        public static InactivePropertyException Create(Contract.Settings.SettingsName name)
        {
            // The name is formatted through its ToString, so the message shows whatever
            // SettingsName renders.
            return new InactivePropertyException(string.Format("Settings property \"{0}\" is inactive", name));
        }
    }
}
