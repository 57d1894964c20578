/*
 * Key pairing a settings property name with a culture name, compared by value so it can index
 * per-culture localized text; two keys match only when both parts are equal.
 */
using System;
using Torritix.Asimov.FrameworkCore;
using Torritix.Enterprise.Client.Framework.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    internal sealed class LocalizationKey : IEquatable<LocalizationKey>
    {
        public SettingsName PropertyName { get; private set; }

        public string CultureName { get; private set; }

        public LocalizationKey(SettingsName propertyName, string cultureName)
        {
            PropertyName = propertyName;

            CultureName = cultureName;
        }

        public override bool Equals(object obj)
        {
            return Equals(obj as LocalizationKey);
        }

        public override int GetHashCode()
        {
            return ObjectEx.CombineHashCode(PropertyName, CultureName);
        }

        public bool Equals(LocalizationKey other)
        {
            // Culture names compare with ordinal, case-sensitive string equality, so "en-US" and
            // "en-us" give different keys; a null other gives false.
            return other != null && PropertyName == other.PropertyName && CultureName == other.CultureName;
        }

        public override string ToString()
        {
            return $"{PropertyName}.{CultureName}";
        }
    }
}
