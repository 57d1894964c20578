using System;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract;

namespace Torritix.Enterprise.Client.Framework
{
    /// <summary>
    ///   Routes the commands of a plugin's contract through the plugin storage.
    /// </summary>
    public sealed class PluginCommandRouter : IPluginCommandRouter
    {
        private readonly IPluginStorage _Storage;
        private readonly Type _ContractType;

        public PluginCommandRouter(IPluginStorage storage, Type contractType)
        {
            _Storage = storage;
            _ContractType = contractType;
        }
    }
}
