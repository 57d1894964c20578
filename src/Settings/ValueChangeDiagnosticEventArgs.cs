/*
 * Carries a read-only record of a settings value change for diagnostics. It holds the request
 * context, the plugin name, the property name, the old and new values, and the Result of the
 * change, all set once in the constructor.
 */
using System;

using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Request;


namespace Torritix.Enterprise.Client.Framework.Settings
{
    public class ValueChangeDiagnosticEventArgs : EventArgs
    {
        public ExternalRequestContext RequestContext { get; }
        public string PluginName { get; }
        public SettingsName PropertyName { get; }
        public object From { get; }
        public object To { get; }
        public Result Result { get; }
        public ValueChangeDiagnosticEventArgs(ExternalRequestContext requestContext, string pluginName, SettingsName propertyName, object from, object to, Result result)
        {
            RequestContext = requestContext;
            PluginName = pluginName;
            PropertyName = propertyName;
           From = from;
            To = to;
            Result = result;
        }
    }
}
