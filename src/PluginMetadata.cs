using System;
using System.Linq;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    /// Provides access to plugin specific metadata
    /// </summary>
    /// <typeparam name="TPlugin">A type implementing a single IContract inherited interface and
    /// is decorated with a single PluginInfo attribute</typeparam>
    public static class PluginMetadata<TPlugin>
    {
        /// <summary>
        /// Plugin's contract type
        /// </summary>
        public static Type ContractType { get; }

        /// <summary>
        /// Plugin's ID
        /// </summary>
        public static string Id { get; }

        /// <summary>
        /// Plugin's name
        /// </summary>
        public static string Name { get; }

        /// <summary>
        /// Plugin's version
        /// </summary>
        public static string Version { get; }

        /// <summary>
        /// Plugin's description
        /// </summary>
        public static string Description { get; }

        /// <summary>
        /// Runs once per closed TPlugin type, and a throw here surfaces as
        /// TypeInitializationException on every later access to any member of this type.
        /// </summary>
        static PluginMetadata()
        {
            Type pluginType = typeof(TPlugin);

            // Only interfaces that directly list IContract among their interfaces count; IContract
            // itself is excluded because its own GetInterfaces does not contain itself.
            var contractTypeCollection = pluginType.GetInterfaces().Where(item => item.IsInterface && item.GetInterfaces().Any(subItem => subItem == typeof(Contract.IContract))).ToList();

            // Zero or several matching contract interfaces are both rejected, so a plugin cannot
            // expose two contracts.
            if (contractTypeCollection.Count == 1)
                ContractType = contractTypeCollection[0];
            else
                throw new InvalidOperationException("Generic argument is expected to be an object implementing a single IContract inherited interface");

            // Inherited PluginInfo attributes are ignored; the attribute must sit on TPlugin
            // itself.
            object[] customAttributeArray = pluginType.GetCustomAttributes(typeof(PluginInfo), false);

            // A missing attribute or more than one attribute fails type initialization.
            if (customAttributeArray.Length == 1)
            {
                PluginInfo pluginInfo = (PluginInfo)customAttributeArray[0];

                Id = pluginInfo.Id;

                Name = pluginInfo.Name;

                Version = pluginInfo.Version;

                Description = pluginInfo.Description;
            }
            else
                throw new InvalidOperationException("Generic argument is expected to be an object decorated with a single PluginInfo attribute");
        }
    }
}
