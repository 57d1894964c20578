using System;
using System.Linq;

namespace Torritix.Enterprise.Client.Framework.Contract
{
    /// <summary>
    /// Finds contracts: interfaces that have <see cref="IContract" /> among their interfaces.
    /// Plugin assemblies load late, so the loaded assemblies are searched on each call.
    /// </summary>
    public static class ContractManager
    {
        /// <summary>
        /// Gets the contract of the given name, or null when no loaded assembly has one.
        /// </summary>
        public static Type GetContract(string name)
        {
            return AppDomain.CurrentDomain.GetAssemblies()
                .SelectMany(assembly => assembly.IsDynamic ? Type.EmptyTypes : GetTypes(assembly))
                .FirstOrDefault(type => type.Name == name && Contains(type));
        }

        /// <summary>
        /// Gets the first contract that the plugin implements, or null when it implements none.
        /// </summary>
        public static Type GetImplementedContract(object plugin)
        {
            return plugin.GetType().GetInterfaces().FirstOrDefault(Contains);
        }

        /// <summary>
        /// Determines whether the type is a contract.
        /// </summary>
        public static bool Contains(Type type)
        {
            return type.IsInterface && type.GetInterfaces().Contains(typeof(IContract));
        }

        private static Type[] GetTypes(System.Reflection.Assembly assembly)
        {
            try
            {
                return assembly.GetExportedTypes();
            }
            catch (Exception)
            {
                // An assembly whose types cannot be read has no contract to offer.
                return Type.EmptyTypes;
            }
        }
    }
}
