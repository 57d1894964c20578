/*
 * Holds the descriptive texts and flags for one setting, writes and reads them under fixed field
 * names through the configuration serializer, and produces changed copies instead of altering
 * itself. The setters are private. After construction or deserialization, the only way to get
 * different values is Update, which returns a new object.
 */
using System.Linq;

using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.FrameworkCore.Serialization;
using Torritix.Enterprise.Client.Framework.Contract.Settings;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    public class SettingsMetadata : Torritix.Asimov.Configuration.ConfigMetadata
    {
        public string Description { get; private set; }
        public string[] SupportedValues { get; private set; }
        public bool IsReadOnly { get; private set; }
        public bool IsInternal { get; private set; }
        public bool IsLocked { get; private set; }

        /// <summary>
        /// Leaves every field at its default; Update fills one through an object initializer, and
        /// Deserialize can fill one by field name.
        /// </summary>
        public SettingsMetadata()
        {
        }

        public SettingsMetadata(string description, string[] supportedValues, bool isReadOnly, bool isInternal, bool isLocked)
        {
            Description = description;
            SupportedValues = supportedValues;
            IsReadOnly = isReadOnly;
            IsInternal = isInternal;
            IsLocked = isLocked;
        }

        public override void Serialize(ISelfSerializer objWriter)
        {
            // The field names written here must match those read in Deserialize.
            objWriter.Write("Description", Description);
            objWriter.Write("SupportedValues", SupportedValues, Entry.Write);
            objWriter.Write("IsReadOnly", IsReadOnly);
            objWriter.Write("IsInternal", IsInternal);
            objWriter.Write("IsLocked", IsLocked);
        }

        public override void Deserialize(ISelfDeserializer objReader)
        {
            Description = objReader.ReadString("Description");
            // If ReadCollection returns null, SupportedValues stays null instead of becoming an
            // empty array.
            SupportedValues = objReader.ReadCollection("SupportedValues", () => new System.Collections.Generic.List<string>(), Entry.ReadString)?.ToArray();
            IsReadOnly = objReader.ReadBoolean("IsReadOnly");
            IsInternal = objReader.ReadBoolean("IsInternal");
            IsLocked = objReader.ReadBoolean("IsLocked");
        }

        public SettingsMetadata Update(Optional<string> description = new Optional<string>(), Optional<string[]> supportedValues = new Optional<string[]>(), Optional<bool> isReadOnly = new Optional<bool>(), Optional<bool> isInternal = new Optional<bool>(), Optional<bool> isLocked = new Optional<bool>())
        {
            // Each field comes from its argument when that argument has a value, and from this
            // instance otherwise. For example, Update(isLocked: true) on a read-only item returns
            // a copy that is both read-only and locked, and this instance is unchanged.
            return new SettingsMetadata()
            {
                Description = description.HasValue ? description.Value : Description,
                SupportedValues = supportedValues.HasValue ? supportedValues.Value : SupportedValues,
                IsReadOnly = isReadOnly.HasValue ? isReadOnly.Value : IsReadOnly,
                IsInternal = isInternal.HasValue ? isInternal.Value : IsInternal,
                IsLocked = isLocked.HasValue ? isLocked.Value : IsLocked
            };
        }
        /// <summary>
        /// Copies the fields that the given metadata holds; the others keep this instance's value.
        /// </summary>
        internal SettingsMetadata Update(SettingsBaseItemMetadata metadata)
        {
            return Update(metadata.Description, metadata.SupportedValues, metadata.IsReadOnly, metadata.IsInternal, metadata.IsLocked);
        }

        internal SettingsBaseItemMetadata ToSettingsBaseItemMetadata()
        {
            // Passes the values in constructor order: description, supported values, then the
            // read-only, internal and locked flags.
            return new SettingsBaseItemMetadata(Description, SupportedValues, IsReadOnly, IsInternal, IsLocked);
        }
    }
}
