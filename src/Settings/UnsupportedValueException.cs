/*
 * A settings exception type with the three usual constructors, each passing through to
 * SettingsException. The attribute excludes it from code coverage.
 */
using System.Diagnostics.CodeAnalysis;


namespace Torritix.Enterprise.Client.Framework.Settings
{
    [ExcludeFromCodeCoverage]
    public sealed class UnsupportedValueException : SettingsException
    {
        public UnsupportedValueException() { }
        public UnsupportedValueException(string message) : base(message) { }
        public UnsupportedValueException(string message, System.Exception innerException) : base(message, innerException) { }
    }
}
