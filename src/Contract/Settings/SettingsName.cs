using System;
using System.Linq;

namespace Torritix.Enterprise.Client.Framework.Contract.Settings
{
    /// <summary>
    /// A settings name: parts separated by dots. An empty first part marks a shared name, so
    /// <c>("", "X")</c> and <c>(".X")</c> are both <c>.X</c>; <c>default</c> has no parts.
    /// </summary>
    public struct SettingsName : IEquatable<SettingsName>
    {
        private readonly string[] _Parts;

        /// <summary>
        /// Splits each string on '.' and appends the parts in order.
        /// </summary>
        public SettingsName(params string[] names)
        {
            _Parts = names.SelectMany(name => (name ?? string.Empty).Split('.')).ToArray();
        }

        private string[] Parts
        {
            get { return _Parts ?? new string[0]; }
        }

        public int PartCount
        {
            get { return Parts.Length; }
        }

        public bool IsEmpty
        {
            get { return PartCount == 0; }
        }

        public string this[int index]
        {
            get { return Parts[index]; }
        }

        public string FirstPart
        {
            get { return Parts[0]; }
        }

        /// <summary>
        /// The parts from start to the end.
        /// </summary>
        public SettingsName SubName(int start)
        {
            return new SettingsName(Parts.Skip(start).ToArray());
        }

        /// <summary>
        /// Count parts from start.
        /// </summary>
        public SettingsName SubName(int start, int count)
        {
            return new SettingsName(Parts.Skip(start).Take(count).ToArray());
        }

        /// <summary>
        /// The name without its leading empty parts.
        /// </summary>
        public SettingsName TrimStart()
        {
            return new SettingsName(Parts.SkipWhile(part => part.Length == 0).ToArray());
        }

        public bool Equals(SettingsName other)
        {
            return Parts.SequenceEqual(other.Parts, StringComparer.Ordinal);
        }

        public override bool Equals(object obj)
        {
            return obj is SettingsName other && Equals(other);
        }

        public override int GetHashCode()
        {
            return StringComparer.Ordinal.GetHashCode(ToString());
        }

        public override string ToString()
        {
            return string.Join(".", Parts);
        }

        public static implicit operator string(SettingsName name)
        {
            return name.ToString();
        }

        public static bool operator ==(SettingsName left, SettingsName right)
        {
            return left.Equals(right);
        }

        public static bool operator !=(SettingsName left, SettingsName right)
        {
            return !left.Equals(right);
        }
    }
}
