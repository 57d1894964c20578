using Torritix.Enterprise.Client.Framework.Settings;

namespace Torritix.Enterprise.Client.Framework.Request
{
    /// <summary>
    /// Who sent a request from outside the agent.
    /// </summary>
    public sealed class ExternalRequestContext
    {
        public ClientType ClientType { get; }

        public ExternalRequestContext(ClientType clientType)
        {
            ClientType = clientType;
        }
    }
}
