using System;
using System.Diagnostics.CodeAnalysis;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Base class for all settings related exceptions
    /// </summary>
    [ExcludeFromCodeCoverage]
    public class SettingsException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsException"/> class
        /// </summary>
        public SettingsException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsException"/> class
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        public SettingsException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="SettingsException"/> class
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception
        /// </param>
        public SettingsException(string message, Exception innerException)
            : base(message, innerException)
        {
        }
    }
}
