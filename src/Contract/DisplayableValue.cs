using System.Collections.Generic;

namespace Torritix.Enterprise.Client.Framework.Contract
{
    /// <summary>
    /// A value with the text that shows it; two values are equal when their invariants are.
    /// </summary>
    public sealed class DisplayableValue<T>
    {
        /// <summary>
        /// The value itself.
        /// </summary>
        public T Invariant { get; }

        /// <summary>
        /// The text that shows the value.
        /// </summary>
        public string Display { get; }

        public DisplayableValue(T invariant) : this(invariant, invariant?.ToString())
        {
        }

        public DisplayableValue(T invariant, string display)
        {
            Invariant = invariant;
            Display = display;
        }

        public override bool Equals(object obj)
        {
            return obj is DisplayableValue<T> other && EqualityComparer<T>.Default.Equals(Invariant, other.Invariant);
        }

        public override int GetHashCode()
        {
            return Invariant == null ? 0 : EqualityComparer<T>.Default.GetHashCode(Invariant);
        }

        public override string ToString()
        {
            return Display;
        }
    }
}
