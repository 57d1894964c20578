/*
 * Configuration section holding four lists of plugin contract names, each a string array that
 * defaults to empty. PluginSourcesManager reads Unlicensed, Licensed and Blocked after resetting
 * this section and importing it from the config file.
 */
using Torritix.Asimov.Configuration;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    internal sealed class Plugins : Config<Plugins>
    {
        public static ConfigValue<string[]> Bootstrap
        {
            get { return Get(new string[0]); }
            set { Set(value); }
        }

        public static ConfigValue<string[]> Unlicensed
        {
            get { return Get(new string[0]); }
            set { Set(value); }
        }

        public static ConfigValue<string[]> Licensed
        {
            get { return Get(new string[0]); }
            set { Set(value); }
        }

        public static ConfigValue<string[]> Blocked
        {
            get { return Get(new string[0]); }
            set { Set(value); }
        }
    }
}
