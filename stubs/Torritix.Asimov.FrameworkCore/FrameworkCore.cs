// Stand-in for the maker's general library Torritix.Asimov.FrameworkCore, which can't be had
// here: optional values, hash combining, enum translation by member name and Execute.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Torritix.Asimov.FrameworkCore
{
    /// <summary>
    /// A value that may be absent.
    /// </summary>
    public struct Optional<T>
    {
        private readonly T _Value;

        public Optional(T value)
        {
            _Value = value;
            HasValue = true;
        }

        public bool HasValue { get; }

        public T Value
        {
            get
            {
                if (!HasValue)
                {
                    throw new InvalidOperationException("Optional value has no value");
                }
                return _Value;
            }
        }

        public static implicit operator Optional<T>(T value)
        {
            return new Optional<T>(value);
        }

        public static explicit operator T(Optional<T> value)
        {
            return value.Value;
        }
    }

    public static class ObjectEx
    {
        /// <summary>
        /// One hash code of several values.
        /// </summary>
        public static int CombineHashCode(params object[] values)
        {
            var hashCode = new HashCode();
            foreach (object value in values)
            {
                hashCode.Add(value);
            }
            return hashCode.ToHashCode();
        }

        /// <summary>
        /// Runs the action for each item.
        /// </summary>
        public static void Execute<T>(this IEnumerable<T> items, Action<T> action)
        {
            foreach (T item in items)
            {
                action(item);
            }
        }
    }

    /// <summary>
    /// Translates between two enums by member name.
    /// </summary>
    public static class EnumConverter<TFirst, TSecond>
        where TFirst : struct, Enum
        where TSecond : struct, Enum
    {
        public static TSecond Translate(TFirst value)
        {
            return Enum.Parse<TSecond>(value.ToString());
        }

        public static TFirst Translate(TSecond value)
        {
            return Enum.Parse<TFirst>(value.ToString());
        }
    }
}
