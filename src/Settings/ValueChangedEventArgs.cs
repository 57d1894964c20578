/*
 * Describes a settings value that has changed, with its name and its old and new values. The
 * internal constructor means only this assembly creates instances.
 */
using System;

using Torritix.Enterprise.Client.Framework.Contract.Settings;


namespace Torritix.Enterprise.Client.Framework.Settings
{
    public class ValueChangedEventArgs : EventArgs
    {
        public SettingsName Name { get; }
        public object ValueFrom { get; }
        public object ValueTo { get; }

        internal ValueChangedEventArgs(SettingsName name, object valueFrom, object valueTo)
        {
            Name = name;
            ValueFrom = valueFrom;
            ValueTo = valueTo;
        }
    }    
}
