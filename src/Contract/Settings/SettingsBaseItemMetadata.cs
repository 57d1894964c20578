/*
 * Carries a partial metadata change: each field is an Optional, and the default arguments leave
 * every field without a value.
 */
using Torritix.Asimov.FrameworkCore;

namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// Metadata fields of a settings item; a field without a value is left unchanged by a change.
    /// </summary>
    public class SettingsBaseItemMetadata
    {
        public Optional<string> Description { get; }

        public Optional<string[]> SupportedValues { get; }

        public Optional<bool> IsReadOnly { get; }

        public Optional<bool> IsInternal { get; }

        public Optional<bool> IsLocked { get; }

        /// <summary>
        /// Named arguments pick the fields to change; the host passes only the description, so the
        /// other four fields stay unset.
        /// </summary>
        public SettingsBaseItemMetadata(Optional<string> description = default(Optional<string>), Optional<string[]> supportedValues = default(Optional<string[]>), Optional<bool> isReadOnly = default(Optional<bool>), Optional<bool> isInternal = default(Optional<bool>), Optional<bool> isLocked = default(Optional<bool>))
        {
            Description = description;
            SupportedValues = supportedValues;
            IsReadOnly = isReadOnly;
            IsInternal = isInternal;
            IsLocked = isLocked;
        }
    }
}
