using System;
using System.Linq.Expressions;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Setter utility class
    /// </summary>
    internal class ManagePropertyChanged
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="ManagePropertyChanged"/> class
        /// </summary>
        protected ManagePropertyChanged()
        {
        }

        /// <summary>
        /// Simple setter
        /// </summary>
        /// <typeparam name="T">Setter target type</typeparam>
        /// <param name="isChanged">
        /// If value is changed receives <c>true</c> otherwise <c>false</c>
        /// </param>
        /// <param name="property">Setter target instance</param>
        /// <param name="value">Setter source instance</param>
        protected void SetValue<T>(out bool isChanged, out T property, T value)
        {
            // No equality check is made: the flag is set to true even when the new value equals
            // the old one.
            property = value;
            isChanged = true;
        }

        /// <summary>
        /// Function and expression setter
        /// </summary>
        /// <typeparam name="T">Setter target type, must be a delegate type</typeparam>
        /// <param name="isChanged">
        /// If value is changed receives <c>true</c> otherwise <c>false</c>
        /// </param>
        /// <param name="function">Compiled function target instance</param>
        /// <param name="expression">Lambda expression target instance</param>
        /// <param name="value">Setter source expression instance</param>
        protected void SetValue<T>(out bool isChanged, out T function, out Expression<T> expression, Expression<T> value)
            where T : Delegate
        {
            // The cached delegate is cleared so the getter recompiles from the new expression on
            // next access instead of running a stale one.
            function = default(T);
            expression = value;
            // As with the simple setter, assigning the same expression still marks it as changed.
            isChanged = true;
        }
    }
}
