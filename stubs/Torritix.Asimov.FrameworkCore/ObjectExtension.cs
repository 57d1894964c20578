// Stand-in for Torritix.Asimov.FrameworkCore.ObjectExtension of the maker's general library,
// which can't be had here: the extension methods the framework calls.
using System;
using System.Collections.Generic;

namespace Torritix.Asimov.FrameworkCore.ObjectExtension
{
    public static class System_Action
    {
        /// <summary>
        /// The action as a function that returns the default value.
        /// </summary>
        public static Func<T, TResult> Default<T, TResult>(Action<T> action)
        {
            return item => { action(item); return default(TResult); };
        }

        /// <summary>
        /// The action as a function that returns the default value.
        /// </summary>
        public static Func<TResult> Default<TResult>(Action action)
        {
            return () => { action(); return default(TResult); };
        }
    }

    public static class System_Object
    {
        /// <summary>
        /// Passes the value to the function and returns its result.
        /// </summary>
        public static TResult Pipe<T, TResult>(this T value, Func<T, TResult> function)
        {
            return function(value);
        }
    }

    public static class System_Collections_Generic_LinkedList
    {
        /// <summary>
        /// The list's nodes, first to last.
        /// </summary>
        public static IEnumerable<LinkedListNode<T>> GetForwardEnumerable<T>(this LinkedList<T> list)
        {
            for (var node = list.First; node != null; node = node.Next)
            {
                yield return node;
            }
        }
    }
}
