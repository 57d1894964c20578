using System;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Exception that is thrown when a locked settings property is changed
    /// </summary>
    [System.Diagnostics.CodeAnalysis.ExcludeFromCodeCoverage]
    public sealed class PropertyLockedException : SettingsException
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyLockedException"/>
        /// class
        /// </summary>
        public PropertyLockedException()
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyLockedException"/>
        /// class
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        public PropertyLockedException(string message)
            : base(message)
        {
        }

        /// <summary>
        /// Initializes a new instance of the <see cref="PropertyLockedException"/>
        /// class
        /// </summary>
        /// <param name="message">The message that describes the error</param>
        /// <param name="innerException">
        /// The exception that is the cause of the current exception
        /// </param>
        public PropertyLockedException(string message, Exception innerException)
            : base(message, innerException)
        {
        }

        /// <summary>
        /// Creates an instance of PropertyLockedException
        /// </summary>
        /// <param name="name">The locked property name</param>
        /// <returns>New instance of PropertyLockedException</returns>
        public static PropertyLockedException Create(Contract.Settings.SettingsName name)
        {
            // Raised when a locked property is changed; the name is formatted through its
            // ToString.
            return new PropertyLockedException(string.Format("Settings property \"{0}\" is locked and cannot be changed", name));
        }
    }
}
