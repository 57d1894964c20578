using System;
using System.Threading;

namespace Torritix.Enterprise.Client.Framework.Request
{
    /// <summary>
    /// A scope in which a request runs, internal or external; it flows with the call, and
    /// disposing it ends the scope.
    /// </summary>
    public sealed class RequestContext : IDisposable
    {
        private static readonly AsyncLocal<RequestContext> _Current = new AsyncLocal<RequestContext>();

        private readonly RequestContext _Parent;
        private readonly ExternalRequestContext _External;

        private RequestContext(ExternalRequestContext external)
        {
            _Parent = _Current.Value;
            _External = external;
            _Current.Value = this;
        }

        /// <summary>
        /// Opens an internal scope: the agent's own code runs in it.
        /// </summary>
        public static RequestContext Create()
        {
            return new RequestContext(null);
        }

        /// <summary>
        /// Opens an external scope for a request a client sent.
        /// </summary>
        public static RequestContext Create(ExternalRequestContext externalContext)
        {
            return new RequestContext(externalContext);
        }

        /// <summary>
        /// True when the innermost open scope is external.
        /// </summary>
        public static bool IsExternal(out ExternalRequestContext externalContext)
        {
            externalContext = _Current.Value?._External;
            return externalContext != null;
        }

        public void Dispose()
        {
            _Current.Value = _Parent;
        }
    }
}
