using System.Collections.Generic;
using System.Diagnostics;
using System.Linq;

using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.Logger;
using Torritix.Client.Framework.Agent;
using Torritix.Client.Framework.Common;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Common;
using Torritix.Enterprise.Client.Framework.Contract.Notification;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Contract.Toast;
using Torritix.Enterprise.Client.Framework.Notification;
using Torritix.Enterprise.Client.Framework.Scheduler;
using Torritix.Enterprise.Client.Framework.Settings;

using Predicate = System.Predicate<Torritix.Enterprise.Client.Framework.Contract.Settings.SettingsBaseItemMetadata>;

namespace Torritix.Enterprise.Client.Framework
{
	/// <summary>
	///   Base class for all plugin implementations.
	/// </summary>
	/// <typeparam name="TPlugin">
	///   Type of the derived plugin class.
	/// </typeparam>
	public abstract class Plugin< TPlugin > : PluginPrinciple,
		IContract,
		IManagedPlugin,
		IReceivesAgentNotifications,
		IAgentPlugin,
		IFrameworkPlugin,
		IPluginSettings,
		ISettingsDescriptor<SettingsItem, Predicate>,
		IPluginNotificationHandler
		where TPlugin : class, IContract
	{
		/// <summary>
		/// The logger is keyed to the derived plugin's assembly, so each plugin logs under its own
		/// assembly even though this generic base does the logging.
		/// </summary>
		private static readonly ILog _Logger = LogManager.GetLogger( typeof( TPlugin ).Assembly, typeof( Plugin< TPlugin > ) );


		/// <summary>
		/// Static per closed generic type: each TPlugin gets exactly one slot, shared by every
		/// instance of that plugin type.
		/// </summary>
		private static TPlugin _Instance;
		/// <summary>
		/// Set once in the constructor and may be null when no add-on provider is current; every
		/// forwarded call then does nothing.
		/// </summary>
		private readonly PluginPrinciple _BoundPrinciple;
		private IConfigurationHandler _ConfigurationHandler;
		private SettingsRequestHandler[] _SettingsHandlerArray;
		/// <summary>
		/// Guards against adding the settings handlers to the aggregator twice on repeated
		/// activations; it is cleared on deactivation.
		/// </summary>
		private bool _IsSettingsHandlerArrayInUse;
		/// <summary>
		/// Undefined until EnableNotifying runs; an incoming notification for a plugin that is not
		/// active then throws.
		/// </summary>
		private NotifyingActivationMode _NotifyingActivationMode;
		private readonly IPluginStorage _Storage;
		private IPluginCommandRouter _CommandRouter;
		private IPluginSettingsWirable _PluginSettings;


		/// <summary>
		///   The (singleton) instance of the derived plugin.
		/// </summary>
		public static TPlugin Instance
		{
			get { return _Instance; }
		}

		/// <inheritdoc />
		protected override PluginPrinciple BoundPrinciple
		{
			get { return _BoundPrinciple; }
		}

		/// <inheritdoc cref="IPlugin.PluginId" />
		public sealed override string PluginId
		{
			get { return PluginMetadata<TPlugin>.Id; }
		}

		/// <inheritdoc cref="IManagedPlugin.PluginStateChanged" />
		private event PluginStateChangedEventHandler _PluginStateChanged;

		/// <inheritdoc cref="IManagedPlugin.PluginStateChanged" />
		event PluginStateChangedEventHandler IManagedPlugin.PluginStateChanged
		{
			add { _PluginStateChanged += value; }
			remove { _PluginStateChanged -= value; }
		}

		/// <inheritdoc cref="IPlugin.PluginName" />
		public sealed override string PluginName
		{
			get { return PluginMetadata<TPlugin>.Name; }
		}

		/// <inheritdoc cref="IPlugin.PluginVersion" />
		public sealed override string PluginVersion
		{
			get { return PluginMetadata<TPlugin>.Version; }
		}

		/// <inheritdoc cref="IPlugin.PluginDescription" />
		public sealed override string PluginDescription
		{
			get { return PluginMetadata<TPlugin>.Description; }
		}

		/// <inheritdoc />
		public virtual bool IsEnabled
		{
			get { return true; }
		}

		private PluginStateInfo _PluginStateInfo = PluginStateInfo.Inactive;

		/// <inheritdoc cref="IManagedPlugin.PluginStateInfo" />
		PluginStateInfo IManagedPlugin.PluginStateInfo
		{
			get { return PrivatePluginStateInfo; }
			set { PrivatePluginStateInfo = value; }
		}

		/// <inheritdoc cref="IManagedPlugin.PluginState" />
		[System.Obsolete( "This property will be removed soon. Please use IManagedPlugin.PluginStateInfo instead." )]
		PluginState IManagedPlugin.PluginState
		{
			get { return PrivatePluginStateInfo.State; }
			set { PrivatePluginStateInfo = new PluginStateInfo( value ); }
		}

		/// <inheritdoc cref="PluginPrinciple.Storage" />
		protected sealed override IPluginStorage Storage
		{
			get { return _Storage; }
		}

		private PluginStateInfo PrivatePluginStateInfo
		{
			get { return _PluginStateInfo; }
			set
			{
				// The old value is captured first so the event args carry both the previous and
				// the new state.
				var oldStateInfo = _PluginStateInfo;
				_PluginStateInfo = value;

				var eventArgs = new PluginStateChangedEventArgs( oldStateInfo, value );
				// Every assignment raises the change sequence and logs, even when the new state
				// equals the old one.
				base.OnPluginStateChanged( eventArgs );
				// The bound principle hears about the change first, then the derived plugin, then
				// external subscribers; a throw in an earlier handler skips the later ones and the
				// log line.
				this.OnPluginStateChanged( eventArgs );
				if (_PluginStateChanged != null)
				{
					_PluginStateChanged(this, eventArgs);
				}

				_Logger.Info( string.Format("PluginState is changed for {0}: {1} -> {2}",
					typeof(TPlugin).Name, eventArgs.ValueFrom.State, eventArgs.ValueTo.State ) );
			}
		}

		/// <inheritdoc cref="Torritix.Client.Framework.Agent.IAgentPlugin.GetAgentPluginInfo" />
		AgentPluginInfo IAgentPlugin.GetAgentPluginInfo()
		{
			return new AgentPluginInfo
				{
					PluginName = this.PluginName,
					PluginGuid = new System.Guid(this.PluginId), 
					PluginVersion = this.PluginVersion,
					PluginDescription = this.PluginDescription,
					PluginEnabled = this.IsEnabled
				};
		}

		/// <inheritdoc cref="IPlugin.CommandRouter" />
		public sealed override IPluginCommandRouter CommandRouter
		{
			get { return _CommandRouter; }
		}

		/// <summary>
		///   Gets the plugin's state.
		///   <para>See <see cref="PluginState" /> reference for all possble plugin states.</para>
		/// </summary>
		[System.Obsolete( "This property will be removed soon. Please use PluginStateInfo instead." )]
		protected PluginState PluginState
		{
			get { return PluginStateInfo.State; }
			set { PluginStateInfo = new PluginStateInfo( value ); }
		}

		/// <summary>
		///   Gets the plugin's state info.
		///   <para>See <see cref="PluginState" /> reference for all possble plugin states.</para>
		/// </summary>
		protected PluginStateInfo PluginStateInfo
		{
			get { return PrivatePluginStateInfo; }

			set
			{
				// Plugins may set only final outcome states; transitional states such as
				// Activating, Deactivating or Inactive stay with the framework, so the setter
				// rejects them.
				switch (value.State)
				{
					case PluginState.Active:
					case PluginState.Disabled:
					case PluginState.FailedOnStart:
					case PluginState.FailedOnActivate:
					case PluginState.FailedOnDeactivate:
						PrivatePluginStateInfo = value;
						break;

					default:
						throw new System.ArgumentOutOfRangeException( "value", value,
							string.Format( "Plugins are not permitted to set {0} state directly, it is controlled by the framework", value.State ) );
				}
			}
		}

		/// <inheritdoc />
		public IPluginScheduler Scheduler
		{
			get;
			private set;
		}

		/// <inheritdoc cref="IPlugin.PluginSettings" />
		public sealed override IPluginSettingsWirable PluginSettings
		{
			get { return _PluginSettings; }
		}


		/// <summary>
		///   Constructs a new instance of the derived plugin class and
		///   registers as a plugin for the current application (see <see cref="Instance" />).
		/// </summary>
		/// <exception cref="System.InvalidOperationException">
		///   Only single instance of a plugin is allowed.
		/// </exception>
		/// <remarks>
		///   <para>
		///     This constructor is called automatically by the plugin library
		///     and constructed before any other methods, so one could consider
		///     <see cref="OnStart" /> as a constructor for the plugin.
		///   </para>
		/// </remarks>
		protected Plugin( Torritix.Client.Framework.Agent.IAgent agent )
		{
			// The atomic compare-and-swap stores the instance only if the slot is empty, so two
			// constructors racing on different threads cannot both register. The slot is never
			// reset, so a second construction always throws.
			if (System.Threading.Interlocked.CompareExchange(ref Plugin<TPlugin>._Instance, (TPlugin)(object)this, null) != null)
			{
				throw new System.InvalidOperationException( "Expected single instance of " + typeof( TPlugin ).Name + " plugin per application lifecycle" );
			}

			// The binding is taken after registration, so the provider sees this instance as the
			// current Instance.
			this._BoundPrinciple = PluginAddonProvider.Current?.Create(this);
			this._Storage = new AgentPluginStorage(agent);
		}

		/// <summary>
		///   Starts listening for agent notifications.
		/// </summary>
		/// <param name="activationMode">
		///   The way to handle incoming notifications if plugin is not in an <b>Active</b> state.
		/// </param>
		/// <param name="notifyingMode">
		///   The way to specify plugins interest to particular set of events.
		/// </param>
		/// <exception cref="System.ArgumentException">
		///   activationMode is <see cref="NotifyingActivationMode.Undefined" />.
		/// </exception>
		protected void EnableNotifying( NotifyingActivationMode activationMode, NotifyingMode notifyingMode )
		{
			// Undefined would make later notifications throw, so it is rejected here rather than
			// when the first event arrives.
			if (activationMode == NotifyingActivationMode.Undefined)
			{
				throw new System.ArgumentException( "activationMode must be defined" );
			}

			// The mode is stored before registering, so any event delivered during registration
			// already sees it.
			_NotifyingActivationMode = activationMode;
			var eventManager = Storage.GetEventManager();

			switch (notifyingMode)
			{
				case NotifyAlways _:
					eventManager.RegisterAlways<Plugin<TPlugin>>( this );
					break;

				case NotifyExcluding excluding:
					eventManager.RegisterExcluding<Plugin<TPlugin>>( this, excluding.EventIdList );
					break;

				case NotifyIncluding including:
					eventManager.RegisterIncluding<Plugin<TPlugin>>( this, including.EventIdList );
					break;

				default:
					throw new System.ArgumentOutOfRangeException( "notifyingMode" );
			}
		}

		/// <summary>
		///   Stops listening for agent notifications.
		/// </summary>
		protected void DisableNotifying()
		{
			_NotifyingActivationMode = NotifyingActivationMode.Undefined;
			// Resetting the mode to Undefined makes a late notification for an inactive plugin
			// throw instead of being silently handled.
			Storage.GetEventManager().Unregister<Plugin<TPlugin>>( this );
		}


		/// <summary>
		///   Creates a settings of the plugin.
		/// </summary>
		/// <returns>
		///   A <see cref="IPluginSettings{TSettings}" /> object that
		///   represents the plugin configuration.
		///   <para>
		///     Can return <c>null</c> if the plugin does not implement any settings.
		///   </para>
		/// </returns>
		/// <remarks>
		///   Called during plugin start.
		///   <para>
		///     May be called several times.
		///   </para>
		/// </remarks>
		protected virtual IPluginSettingsWirable CreateSettings()
		{
			return new PluginSettings< TPlugin >( Storage, CommandRouter, CreateSettingsLocalization() );
		}

		/// <summary>
		///   Creates an object that is responsible for launching the configuration console of the plugin.
		/// </summary>
		/// <returns>
		///   Plugin specific instance of the <see cref="IConfigurationHandler" /> object
		///   Can return <c>null</c> if the plugin does not implement custom launch.
		/// </returns>
		/// <remarks>
		///   Called during plugin start.
		///   <para>
		///     May be called several times.
		///   </para>
		/// </remarks>
		protected virtual IConfigurationHandler CreateConfigurationHandler()
		{
			return null;
		}

		/// <summary>
		///   Creates an object that has a properties to perfom a settings localization.
		/// </summary>
		/// <returns>
		///   Plugin specific instance of the <see cref="ISettingsLocalization" /> object.
		///   Can return <c>null</c> if the plugin does not implement localization.
		/// </returns>
		/// <remarks>
		///   Should return the same object for subsequent method calls.
		///   Called during plugin start.
		///   <para>
		///     May be called several times.
		///   </para>
		/// </remarks>
		protected virtual Settings.ISettingsLocalization CreateSettingsLocalization()
		{
			return null;
		}

		/// <summary>
		///   Returns <see cref="SettingsRequestHandler[]" /> descendants
		///   those are intended to handle plugin's settings.
		/// </summary>
		/// <returns>
		///   Plugin specific instance of the <see cref="SettingsRequestHandler[]" /> objects.
		/// </returns>
		/// <remarks>
		///   Called during plugin start.
		///   <para>
		///     May be called several times.
		///   </para>
		/// </remarks>
		protected virtual SettingsRequestHandler[] CreateSettingsHandler()
		{
			return new SettingsRequestHandler[0];
		}

		/// <summary>
		///   Starts the plugin.
		/// </summary>
		/// <remarks>
		///   Called during plugin start, after the settings are created.
		/// </remarks>
		protected override void OnStart()
		{
		}

		/// <summary>
		///   Activates the plugin.
		/// </summary>
		/// <remarks>
		///   Called while the plugin is being activated.
		/// </remarks>
		protected override void OnActivate()
		{
		}

		/// <summary>
		///   Handles an event notification.
		/// </summary>
		/// <param name="eventId">
		///   A unique identifier of the event.
		/// </param>
		/// <param name="source">
		///   A source of the event.
		/// </param>
		/// <param name="eventType">
		///   A type of the event.
		/// </param>
		/// <param name="args">
		///   A list of event arguments.
		/// </param>
		protected override void OnNotification(System.Guid eventId, string source, string eventType, IReadOnlyList<Contract.Notification.NotificationArgument> args)
		{
		}

		/// <summary>
		///   Deactivates the plugin.
		/// </summary>
		/// <remarks>
		///   Called while the plugin is being deactivated.
		/// </remarks>
		protected override void OnDeactivate()
		{
		}

		/// <summary>
		///   Stops the plugin.
		/// </summary>
		/// <remarks>
		///   Called during plugin stop.
		/// </remarks>
		protected override void OnStop()
		{
		}

		/// <summary>
		///   Handles a notification received from the agent service.
		/// </summary>
		/// <param name="code">
		///   An agent notification code.
		/// </param>
		/// <remarks>
		///   Called after a change in the agent state.
		///   <para>
		///     May be called several times.
		///   </para>
		/// </remarks>
		protected virtual void OnNotify( AgentNotification code )
		{
		}

		/// <summary>
		///   Handles user actions performed on a Toast notification.
		/// </summary>
		/// <param name="actionInfo">
		///   Information about the user action.
		/// </param>
		/// <remarks>
		///   Called when the user performs an action related to notification.
		/// </remarks>
		protected virtual void OnUserAction(ActionInfo actionInfo)
        {
		}

		/// <summary>
		///   Handles the change in the state of any plugin.
		/// </summary>
		/// <param name="e">Arguments of the change.</param>
		protected override void OnPluginStateChanged(Agent.PluginStateChangedEventArgs e)
		{
		}

		#region IReceivesAgentNotifications

		/// <inheritdoc />
		void IReceivesAgentNotifications.OnAgentNotify( AgentNotification code )
		{
			try
			{
				this.OnNotify( code );
			}
			catch (System.Exception x)
			{
				_Logger.Error( "Plugin notify error", x );
			}
		}
		#endregion

		#region ISettingsDescriptor implementation
		Result ISettingsDescriptor<SettingsItem, Predicate>.SetValue( SettingsName name, object value )
		{
			// Each settings access activates the plugin first, so the settings handlers are
			// attached before the value is read or written.
			Storage.ActivatePlugin( ContractManager.GetImplementedContract( this ) );
			return PluginSettings.SetValue( name, value );
		}

		Result ISettingsDescriptor<SettingsItem, Predicate>.SetMetadata( SettingsName name, SettingsBaseItemMetadata metadata )
		{
			Storage.ActivatePlugin( ContractManager.GetImplementedContract( this ) );
			return PluginSettings.SetMetadata( name, metadata );
		}

		object ISettingsDescriptor<SettingsItem, Predicate>.GetValue( SettingsName name )
		{
			Storage.ActivatePlugin( ContractManager.GetImplementedContract( this ) );
			return PluginSettings.GetValue( name );
		}

		SettingsItem ISettingsDescriptor<SettingsItem, Predicate>.GetItem( SettingsName name )
		{
			Storage.ActivatePlugin( ContractManager.GetImplementedContract( this ) );
			return PluginSettings.GetItem( name );
		}

		IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, Predicate>.GetItemList()
		{
			// List queries use the Try form, so a plugin that cannot be activated reports an empty
			// list instead of throwing.
			if (!Storage.TryActivatePlugin( ContractManager.GetImplementedContract( this ), out _ ))
			{
				return new List<SettingsItem>().AsReadOnly();
			}

			return PluginSettings.GetItemList();
		}

		IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, Predicate>.GetItemList( string pattern )
		{
			if (!Storage.TryActivatePlugin( ContractManager.GetImplementedContract( this ), out _ ))
			{
				return new List<SettingsItem>().AsReadOnly();
			}

			return PluginSettings.GetItemList( pattern );
		}

		IReadOnlyList<SettingsItem> ISettingsDescriptor<SettingsItem, Predicate>.GetItemList( string pattern, Predicate metadataFilter )
		{
			if (!Storage.TryActivatePlugin( ContractManager.GetImplementedContract( this ), out _ ))
			{
				return new List<SettingsItem>().AsReadOnly();
			}

			return PluginSettings.GetItemList( pattern, metadataFilter );
		}
		#endregion

		#region IPluginNotificationHandler implementation
		/// <inheritdoc />
		void IPluginNotificationHandler.OnNotification( System.Guid eventId, string source, string eventType, IReadOnlyList<Contract.Notification.NotificationArgument> args )
		{
			// Only Active and Disabled plugins take events directly; any other state follows the
			// mode chosen in EnableNotifying.
			if (this.PluginStateInfo.State != PluginState.Active && this.PluginStateInfo.State != PluginState.Disabled)
			{
				switch (_NotifyingActivationMode)
				{
					case NotifyingActivationMode.Undefined:
						throw new System.InvalidOperationException(
							"NotifyingActivationMode is in Undefined state" );

					case NotifyingActivationMode.Ignore:
						return;

					case NotifyingActivationMode.Activate:
						this.Storage.ActivatePlugin( ContractManager.GetImplementedContract( this ) );
						break;

					default:
						throw new System.ArgumentOutOfRangeException( "_NotifyingActivationMode" );
				}
			}

			// Each argument is formatted with its ToString; an empty or missing list gives an empty
			// string.
			var argsString = string.Join(", ", args ?? new Contract.Notification.NotificationArgument[0]);

			_Logger.Info( string.Format( "Event->{0}: <{1}> [{2} | {3}] ({4})", typeof( TPlugin ).Name, eventId, source, eventType, argsString ) );
			// The bound principle handles the event before the derived plugin's override.
			base.OnNotification( eventId, source, eventType, args );
			this.OnNotification( eventId, source, eventType, args );
		}
		#endregion

		#region IContract implementation
		/// <inheritdoc cref="IContract.OnUserAction" />
		void IContract.OnUserAction( ActionInfo actionInfo )
		{
			try
			{
				this.OnUserAction(actionInfo);
			}
			catch ( System.Exception x )
			{
				_Logger.Error( "Plugin user action error", x );
			}
		}

		/// <inheritdoc cref="IContract.GetPluginState" />
		PluginStateInfo IContract.GetPluginState()
		{
			return PluginStateInfo;
		}
		#endregion

		#region IAgentPlugin and IManagedPlugin implementation
		/// <inheritdoc cref="IAgentPlugin.OnStartPlugin" />
		void IAgentPlugin.OnStartPlugin()
		{
			try
			{
				_Logger.Info( "Plugin " + typeof( TPlugin ).Name + " starting" );
				var stopwatch = Stopwatch.StartNew();

				_ConfigurationHandler = this.CreateConfigurationHandler();
				_ConfigurationHandler?.OnCreate( PluginMetadata<TPlugin>.ContractType.Name);

                 // The router and scheduler must exist before CreateSettings, because the default
                 // settings object is built from CommandRouter.
                 _CommandRouter = new PluginCommandRouter( Storage, PluginMetadata< TPlugin >.ContractType );
				this.Scheduler = new PluginScheduler<TPlugin>( Storage.GetScheduler(), true );

				// A null result aborts the start and leaves the state FailedOnStart, since every
				// later settings call dereferences PluginSettings.
				_PluginSettings = this.CreateSettings() ??
					throw new System.InvalidOperationException( "CreateSettings must return a non-null IPluginSettings<" + PluginMetadata<TPlugin>.ContractType.Name + "> object" );

				// A null handler array is treated as empty, so later Execute and All calls need no
				// null checks.
				_SettingsHandlerArray = this.CreateSettingsHandler() ?? new SettingsRequestHandler[0];

				var settingsAggregator = PluginSettings as IPluginSettingsAggregator;
				if (settingsAggregator != null)
				{
					// Handlers only get OnCreate at start; they are added to the aggregator later,
					// on the first activation.
					_SettingsHandlerArray.Execute( handler => handler.OnCreate( settingsAggregator ) );
				}

				base.OnStart();
				this.OnStart();

				stopwatch.Stop();
				_Logger.Info( string.Format( "Plugin {0} started in {1} ms with {2} state", typeof( TPlugin ).Name, stopwatch.ElapsedMilliseconds, PrivatePluginStateInfo.State ) );
			}
			catch (System.Exception x)
			{
				// Any exception thrown while starting, including one from the plugin's OnStart, is
				// caught and logged; nothing propagates to the agent.
				PrivatePluginStateInfo = PluginStateInfo.FailedOnStart;

				_Logger.Error( "Plugin start error", x );
			}
		}

		/// <inheritdoc cref="IAgentPlugin.OnStopPlugin" />
		void IAgentPlugin.OnStopPlugin()
		{
			try
			{
				_Logger.Info( "Plugin " + typeof( TPlugin ).Name + " stopping" );
				var stopwatch = Stopwatch.StartNew();

				base.OnStop();
				this.OnStop();

				// Handlers are disposed after the plugin's own OnStop, so they are still live
				// while the plugin shuts down.
				var settingsAggregator = PluginSettings as IPluginSettingsAggregator;
				if (settingsAggregator != null)
				{
					_SettingsHandlerArray.Execute( handler => handler.OnDispose( settingsAggregator ) );
				}
				// Settings are dropped on stop; a later start rebuilds them through
				// CreateSettings.
				_SettingsHandlerArray = null;
				_PluginSettings = null;

				this.Scheduler.Dispose();
				_ConfigurationHandler?.OnDispose();

				stopwatch.Stop();
				_Logger.Info( string.Format( "Plugin {0} stopped in {1} ms with {2} state", typeof( TPlugin ).Name, stopwatch.ElapsedMilliseconds, PrivatePluginStateInfo.State ) );
			}
			catch (System.Exception x)
			{
				PrivatePluginStateInfo = PluginStateInfo.FailedOnStop;

				_Logger.Error( "Plugin stop error", x );
			}
		}

		/// <inheritdoc cref="IManagedPlugin.OnActivatePlugin" />
		void IManagedPlugin.OnActivatePlugin()
		{
			try
			{
				// Activation is skipped when the plugin is already Active, System or Disabled, so
				// repeated calls do no work.
				if (PluginStateInfo.State != PluginState.Active &&
				    PluginStateInfo.State != PluginState.System &&
				    PluginStateInfo.State != PluginState.Disabled)
				{
					_Logger.Info( "Plugin " + typeof( TPlugin ).Name + " activating" );
					var stopwatch = Stopwatch.StartNew();

					PrivatePluginStateInfo = PluginStateInfo.Activating;
					base.OnActivate();
					this.OnActivate();

					// OnActivate may leave System or ActiveByDependency, and both are turned into
					// Active; so is an untouched Activating state, as an untouched Deactivating
					// state ends Inactive.
					if (PluginStateInfo.State == PluginState.System ||
					    PluginStateInfo.State == PluginState.ActiveByDependency ||
					    PluginStateInfo.State == PluginState.Activating)
					{
						PrivatePluginStateInfo = PluginStateInfo.Active;
					}

					if (PluginStateInfo.State == PluginState.Active ||
					    PluginStateInfo.State == PluginState.Disabled)
					{
						if (!_IsSettingsHandlerArrayInUse)
						{
							_IsSettingsHandlerArrayInUse = true;

							var settingsAggregator = PluginSettings as IPluginSettingsAggregator;
							if (settingsAggregator != null)
							{
								// Handlers are attached only once the plugin reached Active or
								// Disabled, so failed activations never expose them.
								_SettingsHandlerArray.Execute( settingsAggregator.AddHandler );
							}
						}
					}

					stopwatch.Stop();
					_Logger.Info( string.Format( "Plugin {0} activated in {1} ms with {2} state", typeof( TPlugin ).Name, stopwatch.ElapsedMilliseconds, PrivatePluginStateInfo.State ) );
				}
			}
			catch (System.Exception x)
			{
				PrivatePluginStateInfo = PluginStateInfo.FailedOnActivate;

				_Logger.Error( "Plugin activate error", x );
			}
		}

		/// <inheritdoc cref="IManagedPlugin.OnDeactivatePlugin" />
		void IManagedPlugin.OnDeactivatePlugin()
		{
			try
			{
				// Deactivation is skipped when the plugin is already Inactive,
				// InactiveByDependency or Disabled.
				if (PluginStateInfo.State != PluginState.Inactive &&
					PluginStateInfo.State != PluginState.InactiveByDependency &&
					PluginStateInfo.State != PluginState.Disabled)
				{
					_Logger.Info( "Plugin " + typeof( TPlugin ).Name + " deactivating" );
					var stopwatch = Stopwatch.StartNew();

					PrivatePluginStateInfo = PluginStateInfo.Deactivating;

					// Handlers are detached before the plugin's OnDeactivate, so no settings
					// request can reach them while the plugin tears down.
					var settingsAggregator = PluginSettings as IPluginSettingsAggregator;
					if (settingsAggregator != null)
					{
						// All stops at the first handler whose removal returns false, so the rest
						// stay attached; the in-use flag is still cleared.
						_SettingsHandlerArray.All( settingsAggregator.RemoveHandler );
					}
					_IsSettingsHandlerArrayInUse = false;

					base.OnDeactivate();
					this.OnDeactivate();

					if (PluginStateInfo.State == PluginState.InactiveByDependency)
					{
						// by default this state is considered to be Inactive,
						// but could be redefined within OnDeactivate()
						PrivatePluginStateInfo = PluginStateInfo.Inactive;
					}

					stopwatch.Stop();
					_Logger.Info( string.Format( "Plugin {0} deactivated in {1} ms with {2} state", typeof( TPlugin ).Name, stopwatch.ElapsedMilliseconds, PrivatePluginStateInfo.State ) );
				}
			}
			catch (System.Exception x)
			{
				PrivatePluginStateInfo = PluginStateInfo.FailedOnDeactivate;

				_Logger.Error( "Plugin deactivate error", x );
			}
		}
		#endregion
	}
}
