/*
 * Finds public static OnAdding, OnAdded, OnRemoving and OnRemoved methods on a settings type, once
 * per closed generic type. It exposes them as calls that do nothing when a hook is absent.
 */
using System;
using System.Reflection;
using Torritix.Asimov.Configuration;

namespace Torritix.Enterprise.Client.Framework.Settings
{
    /// <summary>
    /// Invokes the static lifecycle hooks declared by a settings type
    /// </summary>
    internal static class SettingsProxy<TSettings>
        where TSettings : Config<TSettings>, IConfig, new()
    {
        private static readonly Action _OnAdding;
        private static readonly Action _OnAdded;
        private static readonly Action _OnRemoving;
        private static readonly Action _OnRemoved;

        static SettingsProxy()
        {
            Type settingsType = typeof(TSettings);

            // Without FlattenHierarchy, only statics declared on TSettings itself are found. A
            // method with a matching name that is not parameterless and void makes CreateDelegate
            // throw, which surfaces as a TypeInitializationException on the first use of this
            // class.
            foreach (MethodInfo methodInfo in settingsType.GetMethods(BindingFlags.Static | BindingFlags.Public))
            {
                switch (methodInfo.Name)
                {
                    case "OnAdding":
                        _OnAdding = (Action)methodInfo.CreateDelegate(typeof(Action));
                        break;
                    case "OnAdded":
                        _OnAdded = (Action)methodInfo.CreateDelegate(typeof(Action));
                        break;
                    case "OnRemoving":
                        _OnRemoving = (Action)methodInfo.CreateDelegate(typeof(Action));
                        break;
                    case "OnRemoved":
                        _OnRemoved = (Action)methodInfo.CreateDelegate(typeof(Action));
                        break;
                }
            }
        }

        public static void OnAdding()
        {
            // A null field means the settings type declared no such hook, so nothing runs.
            _OnAdding?.Invoke();
        }

        public static void OnAdded()
        {
            _OnAdded?.Invoke();
        }

        public static void OnRemoving()
        {
            _OnRemoving?.Invoke();
        }

        public static void OnRemoved()
        {
            _OnRemoved?.Invoke();
        }
    }
}
