using System;
using System.IO;
using Torritix.Asimov.Scheduler;
using Torritix.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Notification;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace Torritix.Enterprise.Client.Framework.Tests
{
    /// <summary>
    /// The host's part, once for all tests: a plugin instance exists once per process. The agent
    /// storage holds an event manager, the scheduler and a plugin manager created from a plugins
    /// config over the test's output folder; local application data points at a temporary folder.
    /// </summary>
    public sealed class AgentFixture : IDisposable
    {
        public static readonly string TemporaryFolder = Path.Combine(Path.GetTempPath(), "Torritix.Enterprise.Client.Framework.Tests");

        private const string PLUGINS_CONFIG = "<Plugins><Unlicensed><Entry>ITest</Entry></Unlicensed><Blocked><Entry>IBlocked</Entry></Blocked></Plugins>";

        public StandInAgent Agent { get; } = new StandInAgent();
        public AgentPluginStorage Storage { get; }
        public IEventManager EventManager { get; } = new EventManager();
        public InMemoryScheduler Scheduler { get; } = new InMemoryScheduler();
        public PluginManager Manager { get; }

        public AgentFixture()
        {
            if (Directory.Exists(TemporaryFolder))
            {
                Directory.Delete(TemporaryFolder, true);
            }
            Environment.SetEnvironmentVariable("XDG_DATA_HOME", Path.Combine(TemporaryFolder, "LocalApplicationData"));
            PluginAddonProvider.Current = new RecordingAddonProvider();

            string configPathName = WriteFile("Plugins.config", PLUGINS_CONFIG);
            Storage = new AgentPluginStorage(Agent);
            Storage.SetEventManager(EventManager);
            Storage.SetScheduler(Scheduler);
            foreach (var plugin in Storage.LoadPlugins(new[] { new DirectoryPluginSource(AppContext.BaseDirectory, new[] { "Torritix.Tests.Plugin.Bootstrap.dll" }) }))
            {
                Storage.StartPlugin(plugin);
            }
            Manager = new PluginManager(configPathName, AppContext.BaseDirectory);
            Storage.SetPluginManager(Manager);
            Manager.Create(Storage);
        }

        public static string WriteFile(string fileName, string text)
        {
            Directory.CreateDirectory(TemporaryFolder);
            string pathName = Path.Combine(TemporaryFolder, fileName);
            File.WriteAllText(pathName, text);
            return pathName;
        }

        /// <summary>
        /// Reads the fixture's plugins config again: the lists are kept once per process, so a
        /// test that reads another config puts them back.
        /// </summary>
        public static void RestorePluginsConfig()
        {
            new PluginSourcesManager(WriteFile("Plugins.config", PLUGINS_CONFIG));
        }

        /// <summary>
        /// What the action logged to standard error.
        /// </summary>
        public static string CaptureLog(Action action)
        {
            TextWriter error = Console.Error;
            var writer = new StringWriter();
            Console.SetError(writer);
            try
            {
                action();
            }
            finally
            {
                Console.SetError(error);
            }
            return writer.ToString();
        }

        public void Dispose()
        {
            Manager.Dispose();
            Scheduler.Dispose();
        }
    }

    [CollectionDefinition("Agent")]
    public sealed class AgentCollection : ICollectionFixture<AgentFixture>
    {
    }

    /// <summary>
    /// An add-on whose principle records each call it hears in the test plugin's call list.
    /// </summary>
    public sealed class RecordingAddonProvider : PluginAddonProvider
    {
        public override PluginPrinciple Create(PluginPrinciple plugin)
        {
            return new RecordingPrinciple(plugin.GetType().Name);
        }

        private sealed class RecordingPrinciple : PluginPrinciple
        {
            private readonly string _Name;

            public RecordingPrinciple(string name)
            {
                _Name = name;
            }

            protected override PluginPrinciple BoundPrinciple
            {
                get { return null; }
            }

            protected override void OnStart() => Record("OnStart");
            protected override void OnActivate() => Record("OnActivate");
            protected override void OnNotification(Guid eventId, string source, string eventType, System.Collections.Generic.IReadOnlyList<Contract.Notification.NotificationArgument> args) => Record("OnNotification " + eventType);
            protected override void OnDeactivate() => Record("OnDeactivate");
            protected override void OnStop() => Record("OnStop");
            protected override void OnPluginStateChanged(PluginStateChangedEventArgs e) => Record("OnPluginStateChanged " + e.ValueTo.State);

            private void Record(string call)
            {
                lock (Torritix.Tests.Plugin.Test.TestPlugin.Calls)
                {
                    Torritix.Tests.Plugin.Test.TestPlugin.Calls.Add(_Name + " principle " + call);
                }
            }
        }
    }
}
