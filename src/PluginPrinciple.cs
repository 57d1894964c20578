/*
 * Forwards plugin identity, storage, settings, command routing and lifecycle hooks to an optional
 * bound PluginPrinciple. Each property returns the bound principle's value, or null when none is
 * bound, and each hook calls the same hook on it or does nothing. Plugin<TPlugin> supplies
 * BoundPrinciple from PluginAddonProvider.Current and calls each base hook before its own, so the
 * bound principle runs first.
 */
using System.Collections.Generic;


namespace Torritix.Enterprise.Client.Framework
{
	/// <summary>
	///   Provides base class for all primciple plugin implementations.
	/// </summary>
	public abstract class PluginPrinciple
	{
		/// <summary> Gets the principle plugin. </summary>
		protected abstract PluginPrinciple BoundPrinciple
		{
			// May be null; every member below then yields null or does nothing.
			get;
		}

		/// <inheritdoc cref="IPlugin.PluginId" />
		public virtual string PluginId
		{
			get
			{
				return BoundPrinciple != null
					? BoundPrinciple.PluginId
					: null;
			}
		}

		/// <inheritdoc cref="IPlugin.PluginName" />
		public virtual string PluginName
		{
			get
			{
				return BoundPrinciple != null
					? BoundPrinciple.PluginName
					: null;
			}
		}

		/// <inheritdoc cref="IPlugin.PluginVersion" />
		public virtual string PluginVersion
		{
			get
			{
				return BoundPrinciple != null
					? BoundPrinciple.PluginVersion
					: null;
			}
		}

		/// <inheritdoc cref="IPlugin.PluginDescription" />
		public virtual string PluginDescription
		{
			get
			{
				return BoundPrinciple != null
					? BoundPrinciple.PluginDescription
					: null;
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.Storage" />
		protected virtual Agent.IPluginStorage Storage
		{
			get
			{
				// Plugin<TPlugin> seals this with its own AgentPluginStorage, so this forwarding
				// serves only principles that do not override it.
				return BoundPrinciple != null
					? BoundPrinciple.Storage
					: null;
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.PluginSettings" />
		public virtual Settings.IPluginSettingsWirable PluginSettings
		{
			get
			{
				return BoundPrinciple != null
					? BoundPrinciple.PluginSettings
					: null;
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.CommandRouter" />
		public virtual Contract.IPluginCommandRouter CommandRouter
		{
			get
			{
				return BoundPrinciple != null
					? BoundPrinciple.CommandRouter
					: null;
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.OnStart" />
		protected virtual void OnStart()
		{
			if (BoundPrinciple != null)
			{
				// The call is virtual, so the bound principle's override runs, and it may forward
				// further along its own BoundPrinciple.
				BoundPrinciple.OnStart();
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.OnActivate" />
		protected virtual void OnActivate()
		{
			if (BoundPrinciple != null)
			{
				BoundPrinciple.OnActivate();
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.OnNotification" />
		protected virtual void OnNotification(System.Guid eventId, string source, string eventType, IReadOnlyList<Contract.Notification.NotificationArgument> args)
		{
			if (BoundPrinciple != null)
			{
				// Plugin<TPlugin> reaches this only after its activation-mode check and logging,
				// so the bound principle sees only notifications the plugin accepted.
				BoundPrinciple.OnNotification(eventId, source, eventType, args);
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.OnDeactivate" />
		protected virtual void OnDeactivate()
		{
			if (BoundPrinciple != null)
			{
				BoundPrinciple.OnDeactivate();
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.OnStop" />
		protected virtual void OnStop()
		{
			if (BoundPrinciple != null)
			{
				BoundPrinciple.OnStop();
			}
		}

		/// <inheritdoc cref="Plugin{TPlugin}.OnPluginStateChanged(Agent.PluginStateChangedEventArgs)" />
		protected virtual void OnPluginStateChanged(Agent.PluginStateChangedEventArgs e)
		{
			if (BoundPrinciple != null)
			{
				// Reached on every state change, before the plugin's own handler and its
				// PluginStateChanged event.
				BoundPrinciple.OnPluginStateChanged(e);
			}
		}
	}
}
