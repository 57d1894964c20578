/*
 * Loads plugins, moves them between activation states and idles them out on a timer. Create must
 * run once first: it registers bootstrap plugins already in the storage, then loads one plugin per
 * configured contract name from the plugin folder, starting each under a timeout. Every later call
 * reads the contract-type map that Create fills. Activate and deactivate calls require a completed
 * Create, look the plugin up in that map, and act on its current state by calling its hooks or
 * waiting for state-change events. After Create, a timer deactivates idle plugins and resets ones
 * stuck after a failed deactivation.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.IO.Compression;
using System.Linq;
using System.Security;
using System.Security.AccessControl;
using System.Security.Cryptography;
using System.Threading;
using System.Threading.Tasks;
using Torritix.Asimov.Logger;
using Torritix.Enterprise.Client.Framework.Configuration;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Common;

namespace Torritix.Enterprise.Client.Framework.Agent
{
    /// <summary>
    /// Class to manage plugins
    /// </summary>
    public sealed class PluginManager : IPluginManager, IDisposable
    {
        private static readonly ILog _Logger = LogManager.GetLogger(typeof(PluginManager));

        /// <summary>
        /// These limits bound how long the calling thread waits on a plugin; when one expires, the
        /// waiting ends but the plugin's work is not cancelled.
        /// </summary>
        private static readonly TimeSpan ON_START_TIMEOUT = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ON_ACTIVATE_TIMEOUT = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ON_STOP_TIMEOUT = TimeSpan.FromSeconds(30);
        private static readonly TimeSpan ON_DEACTIVATE_TIMEOUT = TimeSpan.FromSeconds(30);
        /// <summary>
        /// The timer deactivates an Active plugin once its last activation request is older than
        /// ten minutes.
        /// </summary>
        private static readonly TimeSpan PLUGIN_INACTIVATE_THRESHOLD = new TimeSpan(0, 10, 0);
        /// <summary>
        /// Used as both the first delay and the period, so the first check runs five minutes after
        /// Create succeeds.
        /// </summary>
        private static readonly TimeSpan UPDATE_PLUGIN_STATE_INTERVAL = new TimeSpan(0, 5, 0);

        /// <summary>
        /// One record per contract in the map. It holds the name used in logs, the plugin itself,
        /// and the UTC time of the last activation request, which starts at DateTime.MinValue.
        /// </summary>
        private class PluginInfo
        {
            public string ContractName { get; set; }
            public IManagedPlugin ManagedPlugin { get; set; }
            public DateTime LastRequestTimestamp { get; set; }
        }

        private readonly string _PluginFolder;
        private readonly IPluginSourcesManager _PluginSourcesManager;
        /// <summary>
        /// Dictionary.Add throws on a duplicate key, so two plugins registered for one contract
        /// type make Create fail.
        /// </summary>
        private readonly Dictionary<Type, PluginInfo> _ContractTypePluginInfoMap = new Dictionary<Type, PluginInfo>();
        /// <summary>
        /// Bootstrap contract types in the order storage returned them; ActivatePlugins activates
        /// these before the configured ones.
        /// </summary>
        private readonly List<Type> _BootstrapPluginList = new List<Type>();
        private readonly Timer _UpdatePluginStateTimer;
        private IPluginStorage _Storage;
        /// <summary>
        /// 0 or 1. Only the caller that switches it from 0 to 1 runs the body of Create.
        /// </summary>
        private int _IsCreateRunning;
        /// <summary>
        /// Completes with true when Create succeeds, or faults with the exception Create threw;
        /// IsCreated and CreateTask read it.
        /// </summary>
        private readonly TaskCompletionSource<bool> _CreateTaskCompletion;

        /// <summary>
        /// The install folder plus "Plugins", or an empty string when the path can't be resolved or
        /// permission is missing. Path.GetFullPath is called only to validate the path, and its
        /// result is discarded.
        /// </summary>
        private static string PluginFolder
        {
            get
            {
                string folder = Path.Combine( ApplicationData.InstallFolder, "Plugins" );
                bool folderInvalid = false;
                try
                {
                    Path.GetFullPath( folder );
                }
                catch ( ArgumentException ex )
                {
                    _Logger.Warn( "Irretrievable Plug-in absolute path: " + folder, ex );
                    folderInvalid = true;
                }
                catch ( SecurityException ex )
                {
                    _Logger.Warn( "PluginManager caller missing required permissions to Plug-in path: " + folder + ".", ex );
                    folderInvalid = true;
                }

                if ( folderInvalid )
                {
                    return string.Empty;
                }
                return folder;
            }
        }

        public Task CreateTask { get { return _CreateTaskCompletion.Task; } }
        
        /// <summary>
        /// True only after a successful Create. A faulted or pending task leaves it false, so every
        /// method guarded by VerifyCreated throws.
        /// </summary>
        public bool IsCreated { get { return CreateTask.Status == TaskStatus.RanToCompletion; } }

        /// <summary>
        /// Class constructor
        /// </summary>
        /// <param name="configPathName">The fully-qualified path name of plugins configuration file</param>
        /// <param name="pluginFolder">The path of the plug-in folder</param>
        /// <param name="exclusionList">Plug-ins that should be excluded from loading</param>
        public PluginManager(string configPathName, string pluginFolder, IList<string> exclusionList = null)
        {
            if (pluginFolder == null)
            {
                throw new ArgumentNullException("pluginFolder");
            }

            _CreateTaskCompletion = new TaskCompletionSource<bool>();

            _PluginFolder = pluginFolder;

            _PluginSourcesManager = new PluginSourcesManager(configPathName, exclusionList);

            // Created disarmed with both times set to Infinite; Create arms it only after loading
            // succeeds.
            _UpdatePluginStateTimer = new Timer(UpdatePluginStateTimer_Elapsed,
                                                null, Timeout.Infinite, Timeout.Infinite);
        }

        #region IDisposable

        public void Dispose()
        {
            // Only the timer is released; the plugins and their states are left as they are.
            _UpdatePluginStateTimer.Dispose();
        }

        #endregion

        #region IPluginManager

        /// <summary>
        /// Callers that arrive after completion, or while another call is still running, return at
        /// once without waiting. Await CreateTask to know when loading has finished.
        /// </summary>
        public void Create( IPluginStorage pluginStorage )
        {
            if ( _CreateTaskCompletion.Task.IsCompleted )
            {
                return;
            }
            // Only one caller gets past this gate. If anything below throws, the task faults with
            // the exception, so awaiters see it and later calls return without doing anything.
            if ( Interlocked.CompareExchange( ref _IsCreateRunning, 1, 0 ) != 0 )
            {
                return;
            }
            // Double checking
            if ( _CreateTaskCompletion.Task.IsCompleted )
            {
                return;
            }

            // Must be set before both steps below, since both read the storage.
            _Storage = pluginStorage;

            try
            {
                // Bootstrap plugins go into the map first. If a configured contract type was
                // already added as a bootstrap plugin, the Add in LoadPlugins throws and Create
                // fails.
                AddBootstrapPlugins();

                LoadPlugins();
            }
            catch ( Exception ex )
            {
                // Faulting the task first means CreateTask awaiters see the same exception that
                // this caller receives below.
                _CreateTaskCompletion.TrySetException( ex );
                throw;
            }

            // The timer is armed only here, after the map is fully built.
            _UpdatePluginStateTimer.Change( UPDATE_PLUGIN_STATE_INTERVAL, UPDATE_PLUGIN_STATE_INTERVAL );

            // The result is set before the gate reopens, so a later caller stops at the first
            // IsCompleted check.
            _CreateTaskCompletion.TrySetResult( true );
            _IsCreateRunning = 0;
        }


        /// <summary>
        /// Throws the InvalidPluginStateException built for a state that can't become Active. An
        /// unknown contract type or an unfinished Create throws directly from the inner call.
        /// </summary>
        public IManagedPlugin ActivatePlugin(Type contractType)
        {
            IManagedPlugin managedPlugin;
            Exception exception;
            if (!TryActivatePlugin(contractType, out managedPlugin, out exception))
            {
                throw exception;
            }

            return managedPlugin;
        }

        /// <summary>
        /// Returns false for a state that can't become Active, and the reason exception is
        /// discarded; unknown types still throw.
        /// </summary>
        public bool TryActivatePlugin(Type contractType, out IManagedPlugin managedPlugin)
        {
            Exception exception;
            return TryActivatePlugin(contractType, out managedPlugin, out exception);
        }

        /// <summary>
        /// Works the same way as ActivatePlugin, but for deactivation: a rejected state throws its
        /// InvalidPluginStateException.
        /// </summary>
        public IManagedPlugin DeactivatePlugin(Type contractType)
        {
            IManagedPlugin managedPlugin;
            Exception exception;
            if (!TryDeactivatePlugin(contractType, out managedPlugin, out exception))
            {
                throw exception;
            }

            return managedPlugin;
        }

        public bool TryDeactivatePlugin(Type contractType, out IManagedPlugin managedPlugin)
        {
            Exception exception;
            return TryDeactivatePlugin(contractType, out managedPlugin, out exception);
        }

        /// <summary>
        /// Activates the bootstrap plugins, then every configured name that is neither blocked nor
        /// excluded. A failure or exception is logged and the loop moves on. The counter in the log
        /// only advances on success, so "n of m" counts activations, not attempts.
        /// </summary>
        public void ActivatePlugins()
        {
            VerifyCreated();

            int i = 1;
            int totalBootstrapPlugins = _BootstrapPluginList.Count;
            foreach (Type contractType in _BootstrapPluginList)
            {
                try
                {
                    IManagedPlugin managedPlugin;
                    if (TryActivatePlugin(contractType, out managedPlugin))
                    {
                        _Logger.Info(string.Format("Activated {0}; {1} of {2}", contractType.Name, i++, totalBootstrapPlugins));
                    }
                    else
                    {
                        _Logger.Warn("ActivatePlugins: activation of bootstrap plugin for " + contractType.Name + " contract failed.");
                    }
                }
                catch (Exception ex)
                {
                    _Logger.Error("ActivatePlugins: activation of bootstrap plugin for " + contractType.Name + " contract failed.", ex);
                }
            }

            List<string> contractNames = _PluginSourcesManager.GetPlugins().ToList();
            int totalPlugins = contractNames.Count;
            i = 1;
            foreach (string contractName in contractNames)
            {
                //the bootstrap plugins have already been previously activated; thus we check only the non-bootstrap contract types.
                Type contractType = ContractManager.GetContract(contractName);
                // Names with no registered contract are skipped without a log entry. A name whose
                // file LoadPlugins didn't find has no map entry, so TryActivatePlugin throws
                // ArgumentException, which the catch below logs.
                if (contractType != null)
                {
                    try
                    {
                        IManagedPlugin managedPlugin;
                        if (TryActivatePlugin(contractType, out managedPlugin))
                        {
                            _Logger.Info(string.Format("Activated {0}; {1} of {2}", contractName, i++, totalPlugins));
                        }
                        else
                        {
                            _Logger.Warn("ActivatePlugins: activation of plugin for " + contractName + " contract failed.");
                        }
                    }
                    catch (Exception ex)
                    {
                        _Logger.Error("ActivatePlugins: activation of plugin for " + contractName + " contract failed.", ex);
                    }
                }
            }
        }

        #endregion


        #region Private methods

        /// <summary>
        /// Sets LastRequestTimestamp before checking the state, so even a request that fails
        /// restarts the idle clock. Cases chain with goto. For example, DeactivateFailed calls
        /// OnDeactivatePlugin, jumps to Inactive, runs OnActivatePlugin under the 30-second limit,
        /// then re-reads the state and succeeds only on Active or Uninstalling.
        /// </summary>
        private bool TryActivatePlugin(Type contractType, out IManagedPlugin managedPlugin, out Exception exception)
        {
            VerifyCreated();

            PluginInfo pluginInfo;
            if (!_ContractTypePluginInfoMap.TryGetValue(contractType, out pluginInfo))
            {
                // An unregistered contract type throws here instead of returning false, even from
                // the Try overloads.
                throw new ArgumentException(string.Format("Plugin with contract type {0} does not exist", contractType));
            }

            managedPlugin = pluginInfo.ManagedPlugin;
            pluginInfo.LastRequestTimestamp = DateTime.UtcNow;

            switch (pluginInfo.ManagedPlugin.PluginStateInfo.State)
            {
                case PluginState.Creating:
                case PluginState.Inactive:
                    // On timeout the started task is not cancelled and may still finish later. The
                    // state is forced to IgnoredOnActivate before the check below.
                    if (!Execute(() => pluginInfo.ManagedPlugin.OnActivatePlugin(), ON_ACTIVATE_TIMEOUT))
                    {
                        pluginInfo.ManagedPlugin.PluginStateInfo = PluginStateInfo.IgnoredOnActivate;
                        _Logger.Warn("LoadPlugins: OnActivate execution for " + pluginInfo.ContractName + " contract is timed out");
                    }

                    // The result is judged only by the state the plugin reports after the call,
                    // not by the call itself.
                    PluginStateInfo pluginStateInfo = pluginInfo.ManagedPlugin.PluginStateInfo;

                    if (pluginStateInfo.State == PluginState.Active || pluginStateInfo.State == PluginState.Uninstalling)
                    {
                        goto case PluginState.Active;
                    }

                    //activation failed
                    exception = InvalidPluginStateException.Create(pluginStateInfo);
                    return false;

                case PluginState.DeactivateFailed:
                    // This call runs on the calling thread with no timeout, unlike the activation
                    // that follows it.
                    pluginInfo.ManagedPlugin.OnDeactivatePlugin();
                    goto case PluginState.Inactive;

                case PluginState.Destroying:
                case PluginState.Deactivated:
                case PluginState.Stopping:
                case PluginState.Stopped:
                case PluginState.Disposing:
                case PluginState.Disposed:
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Starting:
                    // Blocks the calling thread until the plug-in is Active, for up to the
                    // activation limit.
                    if (WaitForState(pluginInfo.ManagedPlugin, PluginState.Active, ON_ACTIVATE_TIMEOUT))
                    {
                        // Reaching Active within the limit counts as success, with no further
                        // activation call.
                        goto case PluginState.Active;
                    }
                    //activation failed
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Deactivating:
                    // Waits for Inactive and then activates the plugin the same way as an Inactive
                    // one. On timeout, the error reports whatever state the plugin is in at that
                    // moment.
                    if (WaitForState(pluginInfo.ManagedPlugin, PluginState.Inactive, ON_DEACTIVATE_TIMEOUT))
                    {
                        goto case PluginState.Inactive;
                    }
                    //activation failed
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.StartFailed:
                case PluginState.StopFailed:
                    //activation failed
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                // Uninstalling counts as usable, so callers get the plugin back with a null
                // exception.
                case PluginState.Active:
                case PluginState.Uninstalling:
                    exception = null;
                    return true;

                default:
                    // Any state value not listed above throws instead of returning false.
                    throw new ArgumentOutOfRangeException("PluginState");
            }
        }

        /// <summary>
        /// Unlike activation, this does not touch LastRequestTimestamp and calls OnDeactivatePlugin
        /// with no timeout. Creating, Uninstalling and DeactivateFailed count as success with no
        /// call at all. A Starting plugin is first awaited until Active and then deactivated.
        /// </summary>
        private bool TryDeactivatePlugin(Type contractType, out IManagedPlugin managedPlugin, out Exception exception)
        {
            VerifyCreated();

            PluginInfo pluginInfo;
            if (!_ContractTypePluginInfoMap.TryGetValue(contractType, out pluginInfo))
            {
                throw new ArgumentException(string.Format("Plugin with contract type {0} not exist", contractType));
            }

            managedPlugin = pluginInfo.ManagedPlugin;

            switch (pluginInfo.ManagedPlugin.PluginStateInfo.State)
            {
                case PluginState.Active:
                    pluginInfo.ManagedPlugin.OnDeactivatePlugin();

                    // Succeeds only if the plugin reports Inactive as soon as the call returns; a
                    // plugin still Deactivating at that moment is reported as failed.
                    if (pluginInfo.ManagedPlugin.PluginStateInfo.State == PluginState.Inactive)
                    {
                        goto case PluginState.Inactive;
                    }
                    //failed to deactivate
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Destroying:
                case PluginState.Deactivated:
                case PluginState.Stopped:
                case PluginState.Stopping:
                case PluginState.Disposing:
                case PluginState.Disposed:
                    //failed to deactivate
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Starting:
                    if (WaitForState(pluginInfo.ManagedPlugin, PluginState.Active, ON_ACTIVATE_TIMEOUT))
                    {
                        goto case PluginState.Active;
                    }
                    //failed to deactivate
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Deactivating:
                    if (WaitForState(pluginInfo.ManagedPlugin, PluginState.Inactive, ON_DEACTIVATE_TIMEOUT))
                    {
                        goto case PluginState.Inactive;
                    }
                    //failed to deactivate
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.StartFailed:
                case PluginState.StopFailed:
                    //failed to deactivate
                    exception = InvalidPluginStateException.Create(pluginInfo.ManagedPlugin.PluginStateInfo);
                    return false;

                case PluginState.Inactive:
                case PluginState.Uninstalling:
                case PluginState.DeactivateFailed:
                case PluginState.Creating:
                    exception = null;
                    return true;

                default:
                    throw new ArgumentOutOfRangeException("PluginState");
            }
        }

        /// <summary>
        /// Registers every IContract already in storage as a bootstrap plugin, keyed by the
        /// contract it implements. A blocked plugin is still registered, with its state set to
        /// Blocked, so that state decides whether later activation succeeds. The cast to
        /// IManagedPlugin throws for a plugin that doesn't implement it, which fails Create.
        /// </summary>
        private void AddBootstrapPlugins()
        {
            string[] blockedPlugins = _PluginSourcesManager.GetBlockedPlugins().ToArray();
            foreach (IContract plugin in _Storage.FindPluginsByType(typeof(IContract)))
            {
                Type bootstrapType = ContractManager.GetImplementedContract(plugin);
                // Blocking is matched on the contract type's simple Name, not its full name.
                string contractName = bootstrapType.Name;

                if (blockedPlugins.Contains(contractName))
                {
                    ((IManagedPlugin)plugin).PluginStateInfo = PluginStateInfo.Blocked;
                    _Logger.Warn("AddBootstrapPlugins: the plugin for " + contractName + " contract is blocked");
                }

                _ContractTypePluginInfoMap.Add(bootstrapType, new PluginInfo
                {
                    ContractName = contractName,
                    LastRequestTimestamp = DateTime.MinValue,
                    ManagedPlugin = (IManagedPlugin)plugin
                });
                _BootstrapPluginList.Add(bootstrapType);
            }
        }

        /// <summary>
        /// For each configured name, loads exactly one matching assembly from the plugin folder,
        /// starts it within ON_START_TIMEOUT and registers it. A name with no match is skipped with
        /// a warning. A name with two or more matches throws, which aborts Create and leaves the
        /// remaining names unloaded.
        /// </summary>
        private void LoadPlugins()
        {
            List<string> contractNames = _PluginSourcesManager.GetPlugins().ToList();
            int i = 1;
            int total = contractNames.Count;
            foreach (string contractName in contractNames)
            {
                _Logger.Info(string.Format("{0}: {1}: Plug-in {2} of {3}", "LoadPlugins", contractName, i++, total));
                #region Directory plugin source setup

                string wildcard = ContractNameToPluginWildcard(contractName);
                List<IContract> pluginList = _Storage.LoadPlugins(new PluginSource[] { new DirectoryPluginSource(_PluginFolder, new []{wildcard}, null) });

                if (pluginList.Count < 1)
                {
                    _Logger.Warn("LoadPlugins: No plugins found with \"" + wildcard + "\" pattern");
                    continue;
                }
                if (pluginList.Count > 1)
                {
                    throw new InvalidOperationException("Agent found more than one plug-in matching: " + wildcard + ".");
                }

                var managedPlugin = (IManagedPlugin)pluginList.First();
                // A plugin that isn't an IContract is registered without being started.
                var contractPlugin = managedPlugin as IContract;
                if (contractPlugin != null)
                {
                    // On timeout the plugin is marked IgnoredOnStart and the start task is left
                    // running.
                    if (!Execute(() => _Storage.StartPlugin(contractPlugin), ON_START_TIMEOUT))
                    {
                        managedPlugin.PluginStateInfo = PluginStateInfo.IgnoredOnStart;
                        _Logger.Warn("LoadPlugins: " + contractName + " OnStart timed out");
                    }
                    _Logger.Info(string.Format("{0}: {1} State: {2}. Reason: {3}.", "LoadPlugins", contractName, managedPlugin.PluginStateInfo.State, managedPlugin.PluginStateInfo.Reason));
                }

                // If the name has no registered contract, this is null and the Add below throws
                // ArgumentNullException.
                Type pluginContractType = ContractManager.GetContract(contractName);

                _ContractTypePluginInfoMap.Add(pluginContractType, new PluginInfo
                {
                    ContractName = contractName,
                    LastRequestTimestamp = DateTime.MinValue,
                    ManagedPlugin = managedPlugin
                });

                #endregion
            }
        }

        /// <summary>
        /// Runs on a thread-pool thread every five minutes. Active plugins idle past ten minutes
        /// get OnDeactivatePlugin, and DeactivateFailed ones get a deactivate-then-activate pair.
        /// These calls run inline with no timeout.
        /// </summary>
        private void UpdatePluginStateTimer_Elapsed(object state)
        {
            // Prevent overlapping executions
            if (!Monitor.TryEnter(_UpdatePluginStateTimer))
            {
                return;
            }

            try
            {
                foreach (PluginInfo pluginInfo in _ContractTypePluginInfoMap.Select(keyValuePair => keyValuePair.Value))
                {
                    switch( pluginInfo.ManagedPlugin.PluginStateInfo.State )
                    {
                        case PluginState.Active:
                            // The reset below does not refresh LastRequestTimestamp, so a plugin
                            // it reactivates is judged by its last real request.
                            if( DateTime.UtcNow.Subtract( pluginInfo.LastRequestTimestamp ) > PLUGIN_INACTIVATE_THRESHOLD )
                            {
                                // deactivate plugin if it’s active and idle
                                _Logger.Info( "UpdatePluginStateTimer_Elapsed: PluginManager will deactivate idle plugin " + pluginInfo.ContractName );
                                pluginInfo.ManagedPlugin.OnDeactivatePlugin();
                            }
                            break;

                        case PluginState.DeactivateFailed:
                            // reset if it's stuck in the „deactivated failed“ state.
                            _Logger.Info( "UpdatePluginStateTimer_Elapsed: PluginManager will reset plugin " + pluginInfo.ContractName );
                            pluginInfo.ManagedPlugin.OnDeactivatePlugin();
                            pluginInfo.ManagedPlugin.OnActivatePlugin();
                            break;
                    }
                }
            }
            finally
            {
                Monitor.Exit(_UpdatePluginStateTimer);
            }
        }

        private void VerifyCreated()
        {
            if (!IsCreated)
            {
                throw new InvalidOperationException("Plugin manager is not created");
            }
        }
          
        /// <summary>
        /// Runs the action as a thread-pool task and waits for either the task or the timeout.
        /// Returns true when the task has finished, including when it faulted, since IsCompleted is
        /// also true then; the exception is not observed here. On timeout the task keeps running.
        /// </summary>
        private bool Execute(Action action, TimeSpan timeout)
        {
            // Set a cancellation token that will finish this method if the plugin doesn't complete
            // the action in a timely manner
            using (var cancellationTokenSource = new CancellationTokenSource( timeout ))
            {
                var completion = new TaskCompletionSource<bool>();

                CancellationTokenRegistration cancellationTokenRegistration = cancellationTokenSource.Token.Register( () => completion.TrySetResult( true ) );
                try
                {
                    Task task = Task.Factory.StartNew( action );
                    Task.WaitAny( task, completion.Task );
                    return task.IsCompleted;
                }
                finally
                {
                    cancellationTokenRegistration.Dispose();
                }
            }
        }

        /// <summary>
        /// Blocks until the plug-in is in the wanted state or the timeout expires; a state reached
        /// before the handler is attached counts too.
        /// </summary>
        private bool WaitForState(IManagedPlugin managedPlugin, PluginState state, TimeSpan timeout)
        {
            // When the timeout expires, the wait completes with false.
            using (var cancellationTokenSource = new CancellationTokenSource(timeout))
            {
                var completion = new TaskCompletionSource<bool>();
                CancellationTokenRegistration cancellationTokenRegistration = cancellationTokenSource.Token.Register(() => completion.TrySetResult(false));
                try
                {
                    PluginStateChangedEventHandler stateChangedHandler = (sender, e) =>
                    {
                        // An exception in the check, such as a null ValueTo, faults the wait
                        // instead of reaching the code that raised the event.
                        try
                        {
                            if (e.ValueTo.State == state)
                            {
                                completion.TrySetResult(true);
                            }
                        }
                        catch (Exception exception)
                        {
                            completion.TrySetException(exception);
                        }
                    };
                    // Subscribing before the state check below means a change between the check
                    // and the wait is not missed.
                    managedPlugin.PluginStateChanged += stateChangedHandler;
                    try
                    {
                        if (managedPlugin.PluginStateInfo.State == state)
                        {
                            return true;
                        }
                        // Blocks the calling thread. If the handler faulted the task, reading
                        // Result throws an AggregateException.
                        return completion.Task.Result;
                    }
                    finally
                    {
                        managedPlugin.PluginStateChanged -= stateChangedHandler;
                    }
                }
                finally
                {
                    cancellationTokenRegistration.Dispose();
                }
            }
        }

        private string ContractNameToPluginWildcard(string contractName)
        {
            // Drops the first character of the contract name; for example, "IFoo" becomes
            // "Torritix.*.Plugin.Foo.dll". An empty name throws ArgumentOutOfRangeException.
            return "Torritix." + "*." + "Plugin." + contractName.Substring(1) + ".dll";
        }
        
        #endregion
    }
}
