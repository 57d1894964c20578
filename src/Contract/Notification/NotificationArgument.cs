/*
 * Holds one name-value pair of an event notification; both strings are kept as given, null
 * included.
 */
namespace Torritix.Enterprise.Client.Framework.Contract.Notification
{
    /// <summary>
    /// A named argument of an event notification.
    /// </summary>
    public sealed class NotificationArgument
    {
        public string Name { get; }

        public string Value { get; }

        public NotificationArgument(string name, string value)
        {
            Name = name;
            Value = value;
        }

        public override string ToString()
        {
            // For example, Reason and Example give "Reason=Example"; a null part adds nothing to
            // the text.
            return Name + "=" + Value;
        }
    }
}
