/*
 * Runs one pass through a plugin's life in a console: wires StandInAgent, an event manager and an
 * in-memory scheduler into a plugin storage, and loads plugins from Plugins.config and the Plugins
 * folder beside the program. It then creates, activates and notifies the ITest plugin, edits its
 * settings, waits for a scheduled event, and deactivates and stops it. Each step prints its name,
 * then its outcome after '->'.
 */
using System;
using System.IO;
using System.Linq;
using System.Threading;
using Torritix.Asimov.Scheduler;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Configuration;
using Torritix.Enterprise.Client.Framework.Contract.Notification;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Test;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Enterprise.Client.Framework.Settings;

namespace Torritix.Sample.Host
{
    /// <summary>
    /// The host's part: the stand-in agent with the managers and the scheduler, running the
    /// sample plugin from the Plugins folder.
    /// </summary>
    public static class Program
    {
        public static int Main()
        {
            var agent = new StandInAgent();
            var storage = new AgentPluginStorage(agent);
            var eventManager = new EventManager();
            var scheduler = new InMemoryScheduler();
            var eventFired = new ManualResetEventSlim();
            // Signals the wait further down when any event on this scheduler expires; the sample
            // plugin registers a one-time event three seconds after it starts.
            scheduler.EventExpired += (source, e) => eventFired.Set();
            // The event manager and the scheduler are handed to the storage before the plugin
            // manager exists and before any plugin is created.
            storage.SetEventManager(eventManager);
            storage.SetScheduler(scheduler);

            using (var manager = new PluginManager(Path.Combine(ApplicationData.InstallFolder, "Plugins.config"), Path.Combine(ApplicationData.InstallFolder, "Plugins")))
            {
                storage.SetPluginManager(manager);

                Console.WriteLine("Create");
                manager.Create(storage);
                // The same plugin object serves as IManagedPlugin for its state and as
                // IAgentPlugin for its info and for stopping.
                var plugin = (IManagedPlugin)storage.FindPluginByContractName("ITest", true);
                AgentPluginInfo info = ((IAgentPlugin)plugin).GetAgentPluginInfo();
                Console.WriteLine($"-> loaded {info.PluginName} {info.PluginVersion} ({info.PluginGuid}): {plugin.PluginStateInfo.State}");

                Console.WriteLine("ActivatePlugins");
                manager.ActivatePlugins();
                Console.WriteLine($"-> {plugin.PluginStateInfo.State}");

                Console.WriteLine("NotifyAll");
                eventManager.NotifyAll(Guid.NewGuid(), "Host", "SampleEvent", new[] { new NotificationArgument("Reason", "Example"), new NotificationArgument("Count", "2") });

                var settings = new AggregatedSettings(storage);
                Console.WriteLine("GetItemList ITest.*");
                foreach (SettingsItem item in settings.GetItemList("ITest.*"))
                {
                    Console.WriteLine($"-> {item.Name.Invariant} = {item.Value.Display}");
                }
                // The leading dot makes a shared name with an empty first part. It is read before
                // and after the network type change so that the two outputs can be compared.
                Show(settings, ".InitializationTimeout");
                Console.WriteLine("SetValue ITest.AllowedNetworkType Cellular");
                // Describe prints Applied or Cancelled for a success, and otherwise the result's
                // type name, such as FailResult.
                Console.WriteLine($"-> {Describe(settings.SetValue(new SettingsName("ITest.AllowedNetworkType"), NetworkType.Cellular))}");
                Show(settings, ".InitializationTimeout");

                Show(settings, "ITest.Greeting");
                Console.WriteLine("SetValue ITest.Greeting Good morning");
                Console.WriteLine($"-> {Describe(settings.SetValue(new SettingsName("ITest.Greeting"), "Good morning"))}");
                Show(settings, "ITest.Greeting");
                Console.WriteLine("SetMetadata ITest.Greeting description");
                // Only the description is given; the other metadata fields have no value and stay
                // unchanged.
                Console.WriteLine($"-> {Describe(settings.SetMetadata(new SettingsName("ITest.Greeting"), new SettingsBaseItemMetadata(description: "Greeting changed by the host")))}");

                Show(settings, "ITest.RetryCount");
                Console.WriteLine("SetValue ITest.RetryCount 5");
                Console.WriteLine($"-> {Describe(settings.SetValue(new SettingsName("ITest.RetryCount"), 5))}");
                Show(settings, "ITest.RetryCount");

                Console.WriteLine("Waiting for the scheduled event");
                // Waits at most ten seconds and prints whether the event arrived.
                Console.WriteLine(eventFired.Wait(TimeSpan.FromSeconds(10)) ? "-> fired" : "-> not fired in 10 s");
                // The wait ends as soon as the host's handler runs. The pause leaves time for
                // other output, such as the plugin's own handler, before the plugin is
                // deactivated.
                Thread.Sleep(TimeSpan.FromSeconds(1.5));

                Console.WriteLine("DeactivatePlugin ITest");
                Console.WriteLine($"-> {manager.DeactivatePlugin(typeof(ITest)).PluginStateInfo.State}");
                Console.WriteLine("OnStopPlugin");
                ((IAgentPlugin)plugin).OnStopPlugin();
                Console.WriteLine($"-> stopped, {plugin.PluginStateInfo.State}");

                Console.WriteLine("Files in local application data:");
                // GetLocalPathName creates the folder when it is missing, so Directory.GetFiles
                // finds a folder even on a first run; the files are sorted by name.
                foreach (string pathName in Directory.GetFiles(Path.GetDirectoryName(ApplicationData.GetLocalPathName("Test")), "Test.*").OrderBy(name => name))
                {
                    Console.WriteLine($"-> {pathName}");
                }
            }
            scheduler.Dispose();
            return 0;
        }

        private static void Show(AggregatedSettings settings, string name)
        {
            Console.WriteLine($"GetItem {name}");
            SettingsItem item = settings.GetItem(new SettingsName(name));
            Console.WriteLine($"-> {item.Value.Display} ({item.Metadata.Description.Display})");
        }

        private static string Describe(Torritix.Enterprise.Client.Framework.Contract.Result result)
        {
            // For example, a SuccessChangeResult in state Applied gives "Applied", a
            // ReadOnlyChangeResult gives "ReadOnlyChangeResult" and null gives "null".
            return result is SuccessChangeResult success ? success.State.ToString() : result?.GetType().Name ?? "null";
        }
    }
}
