/*
 * Describes a pending settings value change. Deriving from CancelEventArgs lets a handler set
 * Cancel, which starts false. The internal constructor limits creation to this assembly.
 */
using System.ComponentModel;

using Torritix.Enterprise.Client.Framework.Contract.Settings;


namespace Torritix.Enterprise.Client.Framework.Settings
{
    public class ValueChangingEventArgs : CancelEventArgs
    {
        public SettingsName Name { get; }
        public object ValueFrom { get; }
        public object ValueTo { get; }
        internal ValueChangingEventArgs(SettingsName name, object valueFrom, object valueTo) : base()
        {
            Name = name;
            ValueFrom = valueFrom;
            ValueTo = valueTo;
        }
    }
}
