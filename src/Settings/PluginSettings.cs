/*
 * Exposes one plugin's settings by resolving each name through a fixed chain: a global entry whose
 * first name part is empty, then an entry prefixed with the contract name, then registered
 * handlers in insertion order, and finally virtual On* overrides, which by default throw
 * PropertyNotFoundException. SetValue first checks lock, internal and supported-value rules. Both
 * SetValue and SetMetadata raise a cancellable changing event, then log the outcome and raise a
 * changed event on success. Listing merges all four sources and rejects duplicate names. Handlers
 * are called back before and after being added or removed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Diagnostics.CodeAnalysis;
using System.Linq;

using Torritix.Asimov.Logger;
using Torritix.Asimov.FrameworkCore;
using Torritix.Asimov.FrameworkCore.ObjectExtension;
using Torritix.Enterprise.Client.Framework.Agent;
using Torritix.Enterprise.Client.Framework.Contract;
using Torritix.Enterprise.Client.Framework.Contract.Settings;
using Torritix.Enterprise.Client.Framework.Request;


namespace Torritix.Enterprise.Client.Framework.Settings
{
	public class PluginSettings<TPlugin> : IPluginSettingsWirable, IPluginSettingsAggregator
		where TPlugin : IContract
	{
		/// <summary>
		/// The storage wrapper and the item builder are both built over one AggregatedSettings
		/// instance, and ContractName, taken from the plugin's contract type, becomes the prefix
		/// for contract-local names.
		/// </summary>
		public PluginSettings(IPluginStorage storage, IPluginCommandRouter commandRouter, ISettingsLocalization settingsLocalization = null)
		{
			var aggSettings = new AggregatedSettings(storage);
			_CommandRouter = commandRouter;
			_Storage = new MemorySettingsStorage(aggSettings);
			_HandlerList = new LinkedList<SettingsRequestHandler>();
			ContractName = PluginMetadata<TPlugin>.ContractType.Name;
			this.SettingsItemBuilder = new SettingsItemBuilder(aggSettings, ContractName, settingsLocalization);
		}

		/// <summary>
		/// Handlers are registered through AddHandler in array order, so each gets its adding and
		/// added callbacks and earlier entries are asked first during lookups; no localization is
		/// passed on this path.
		/// </summary>
		public PluginSettings(IPluginStorage storage, IPluginCommandRouter commandRouter, params SettingsRequestHandler[] handlerArray)
			: this(storage, commandRouter)
		{
			handlerArray.Execute(this.AddHandler);
		}

		public string ContractName { get; }

		public SettingsItemBuilder SettingsItemBuilder { get; }

		public event ValueChangingEventHandler ValueChanging;

		public event ValueChangedEventHandler ValueChanged;

		public event MetadataChangingEventHandler MetadataChanging;

		public event MetadataChangedEventHandler MetadataChanged;

		public event ValueChangeDiagnosticEventHandler ValueChangeDiagnostic;

		public Result SetValue(SettingsName name, object value)
		{
			ValidateName(ref name);

			// Reading the current item first supplies the metadata checked below and the old value
			// used by the events; an unknown name already fails here with
			// PropertyNotFoundException, before any event is raised.
			var currentSetting = this.GetItem(name);
			if (currentSetting.Metadata.IsLocked)
			{
				throw PropertyLockedException.Create(name);
			}
			
			ExternalRequestContext externalContext;
			// Internal properties are writable only from non-external requests; externalContext is
			// kept for the diagnostic event raised at the end.
			if (RequestContext.IsExternal(out externalContext) && currentSetting.Metadata.IsInternal)
			{
				throw InternalPropertyException.Create(name);
			}

			DisplayableValue<string>[] supportedValues = currentSetting.Metadata.SupportedValues;
			// A null SupportedValues list accepts any value; otherwise the value's invariant text
			// must equal one entry's Invariant exactly, so with entries Low and High the string
			// Medium is rejected.
			if (supportedValues != null)
			{
				if (value == null)
				{
					throw new UnsupportedValueException("The value requiring supported values validation cannot be null");
				}

				// The value's own TypeConverter is used so that the text matches how the allowed
				// values are written, in the invariant culture, with ToString as the fallback.
				TypeConverter converter = TypeDescriptor.GetConverter(value.GetType());
				string stringValue = converter.CanConvertTo(typeof(string)) ? converter.ConvertToInvariantString(value) : value.ToString();
				if (supportedValues.All(item => item.Invariant != stringValue))
				{
					throw new UnsupportedValueException($"Value ({stringValue}) does not match any of the supported values");
				}
			}

			Result result = null;
			var changingEventArgs = new ValueChangingEventArgs(name, (DisplayableValue<object>)currentSetting.Value, value);
			OnValueChanging(changingEventArgs);
			// A ValueChanging subscriber can set Cancel, which skips storage and handlers and
			// yields a Cancel result.
			if (!changingEventArgs.Cancel)
			{
				SettingsName globalName;
				SettingsName localName;
				// Resolution order: an entry whose first name part is empty, then one prefixed
				// with ContractName, then the handlers, then OnSetValue.
				if (_Storage.Exists(globalName = TranslateToGlobal(name)))
				{
					result = _Storage.SetValue(globalName, value);
				}
				else if (_Storage.Exists(localName = TranslateToLocal(name)))
				{
					result = _Storage.SetValue(localName, value);
				}
				else if (_HandlerList.All(item => (result = item.OnSetValue(name, value)) == null))
				{
					result = OnSetValue(name, value);
				}

				// The result decides the outcome: success logs and raises ValueChanged, fail and
				// read-only results only log a warning, and any other result, null included,
				// throws InvalidOperationException.
				var successResult = result as SuccessChangeResult;
				if (successResult != null)
				{
					_Logger.Info($"Value changed with <{successResult?.State}> result state [{name}]: {value}");
					OnValueChanged(new ValueChangedEventArgs(name, (DisplayableValue<object>)currentSetting.Value, value));
				}
				else
				{
					var failResult = result as FailResult;
					if (failResult != null)
					{
						_Logger.Warn($"Value failed to change with \"{failResult?.Reason}\" message [{name}]");
					}
					else
					{
						if (result is ReadOnlyChangeResult)
						{
							_Logger.Warn($"Value failed to change since [{name}] value is read-only.");
						}
						else
						{
							throw new InvalidOperationException("Value set result cannot be null");
						}
					}
				}
			}
			else
			{
				result = SettingsChangeResult.Cancel();
			}

			// Raised for every call that gets this far, cancelled or not, carrying the value read
			// before the change.
			OnValueChangeDiagnostic(new ValueChangeDiagnosticEventArgs(externalContext, PluginMetadata<TPlugin>.Name, name, ((DisplayableValue<object>)currentSetting.Value).Invariant, value, result));
			return result;
		}
		
		public Result SetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
		{
			ValidateName(ref name);

			ExternalRequestContext externalContext;
			// External callers may not touch IsInternal, IsReadOnly, Description or
			// SupportedValues; each metadata field is optional and only those with HasValue set
			// count as a change request.
			if (RequestContext.IsExternal(out externalContext))
			{
				if (metadata.IsInternal.HasValue)
				{
					throw new ArgumentException($"{nameof(SettingsBaseItemMetadata.IsInternal)} metadata property cannot be changed");
				}
				if (metadata.IsReadOnly.HasValue)
				{
					throw new ArgumentException($"{nameof(SettingsBaseItemMetadata.IsReadOnly)} metadata property cannot be changed");
				}
				if (metadata.Description.HasValue)
				{
					throw new ArgumentException($"{nameof(SettingsBaseItemMetadata.Description)} metadata property cannot be changed");
				}
				if (metadata.SupportedValues.HasValue)
				{
					throw new ArgumentException($"{nameof(SettingsBaseItemMetadata.SupportedValues)} metadata property cannot be changed");
				}
			}

			Result result = null;
			var changingEventArgs = new MetadataChangingEventArgs(name, metadata);
			OnMetadataChanging(changingEventArgs);
			if (!changingEventArgs.Cancel)
			{
				SettingsName globalName;
				SettingsName localName;
				// Same lookup chain as SetValue, ending at OnSetMetadata.
				if (_Storage.Exists(globalName = TranslateToGlobal(name)))
				{
					result = _Storage.SetMetadata(globalName, metadata);
				}
				else if (_Storage.Exists(localName = TranslateToLocal(name)))
				{
					result = _Storage.SetMetadata(localName, metadata);
				}
				else if (_HandlerList.All(item => (result = item.OnSetMetadata(name, metadata)) == null))
				{
					result = OnSetMetadata(name, metadata);
				}

				var successResult = result as SuccessChangeResult;
				if (successResult != null)
				{
					// The log text lists only the fields present; a length above 2 means something
					// already follows the opening brace, so a separator is needed. A change
					// setting only IsLocked to true logs as { IsLocked: True }.
					var builder = new System.Text.StringBuilder();
					builder.Append("{ ");
					if (metadata.Description.HasValue)
					{
						builder.Append("Description: \"");
						builder.Append(metadata.Description.Value == null ? "<null>" : metadata.Description.Value == string.Empty ? "<empty>" : metadata.Description.Value);
						builder.Append("\"");
					}
					if (metadata.SupportedValues.HasValue)
					{
						if (builder.Length > 2)
						{
							builder.Append(", ");
						}
						builder.Append("SupportedValues: ");
						if (metadata.SupportedValues.Value != null)
						{
							builder.Append('[');
							builder.Append(string.Join(", ", metadata.SupportedValues.Value));
							builder.Append(']');
						}
						else
						{
							builder.Append("<null>");
						}
					}
					if (metadata.IsReadOnly.HasValue)
					{
						if (builder.Length > 2)
						{
							builder.Append(", ");
						}
						builder.Append("IsReadOnly: ");
						builder.Append(metadata.IsReadOnly.Value);
					}
					if (metadata.IsInternal.HasValue)
					{
						if (builder.Length > 2)
						{
							builder.Append(", ");
						}
						builder.Append("IsInternal: ");
						builder.Append(metadata.IsInternal.Value);
					}
					if (metadata.IsLocked.HasValue)
					{
						if (builder.Length > 2)
						{
							builder.Append(", ");
						}
						builder.Append("IsLocked: ");
						builder.Append(metadata.IsLocked.Value);
					}
					builder.Append(" }");
					_Logger.Info($"Metadata changed with <{successResult?.State}> result state [{name}]: {builder}");
					OnMetadataChanged(new MetadataChangedEventArgs(name, metadata));
				}
				else
				{
					var failResult = result as FailResult;
					if (failResult != null)
					{
						_Logger.Warn($"Metadata failed to change with \"{failResult?.Reason}\" message [{name}]");
					}
					else
					{
						if (result is ReadOnlyChangeResult)
						{
							_Logger.Warn($"Metadata failed to change since [{name}] metadata is read-only.");
						}
						else
						{
							throw new InvalidOperationException("Metadata set result cannot be null");
						}
					}
				}
			}
			else
			{
				result = SettingsChangeResult.Cancel();
			}
			return result;
		}
		
		public object GetValue(SettingsName name)
		{
			// Goes through GetItem, so name validation, the lookup chain and the internal-property
			// check all apply.
			return ((DisplayableValue<object>)this.GetItem(name).Value).Invariant;
		}

		public SettingsItem GetItem(SettingsName name)
		{
			ValidateName(ref name);

			SettingsName globalName;
			SettingsName localName;
			SettingsItem result;
			if (_Storage.Exists(globalName = TranslateToGlobal(name)))
			{
				result = this.SettingsItemBuilder.Create(_Storage.GetItem(globalName));
			}
			else if (_Storage.Exists(localName = TranslateToLocal(name)))
			{
				result = this.SettingsItemBuilder.Create(_Storage.GetItem(localName));
			}
			else if ((result = _HandlerList.Select(item => item.OnGetItem(name)).FirstOrDefault(item => item != null)) == null)
			{
				result = OnGetItem(name);
			}

			ExternalRequestContext externalContext;
			// The internal check runs after resolution, so it covers items from storage, handlers
			// and the override alike.
			if (result.Metadata.IsInternal && RequestContext.IsExternal(out externalContext))
			{
				throw InternalPropertyException.Create(name);
			}

			return result;
		}

		public IReadOnlyList<SettingsItem> GetItemList()
		{
			return this.GetItemList("*");
		}
		
		public IReadOnlyList<SettingsItem> GetItemList(string pattern)
		{
			return this.GetItemList(pattern, null);
		}

		public IReadOnlyList<SettingsItem> GetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
		{
			if (metadataFilter == null)
			{
				// A null filter accepts every item; for external requests internal items are
				// dropped before the caller's filter is consulted.
				metadataFilter = metadata => true;
			}
			ExternalRequestContext externalContext;
			Predicate<SettingsBaseItemMetadata> isAllowed = RequestContext.IsExternal(out externalContext) ? metadata =>
				!(bool)metadata.IsInternal && metadataFilter(metadata)
				: metadataFilter;

			// Sources are merged in lookup order: global entries, contract-prefixed entries,
			// handlers, then OnGetItemList. ThrowingUnion is lazy, so a name seen twice throws
			// DuplicatePropertyException while ToList runs.
			return _Storage.GetItemList($".{pattern}", isAllowed)
				.Select(item => this.SettingsItemBuilder.Create(item))
				.Pipe(result => ThrowingUnion(result, _Storage.GetItemList($"{ContractName}.{pattern}", isAllowed)
					.Select(item => this.SettingsItemBuilder.Create(item))))
				.Pipe(result => ThrowingUnion(result, _HandlerList.SelectMany(item => item.OnGetItemList(pattern, isAllowed))))
				.Pipe(result => ThrowingUnion(result, OnGetItemList(pattern, isAllowed)))
				.ToList()
				.AsReadOnly();
		}

		/// <summary>
		/// Appending places the handler after those already registered, so it is consulted last; if
		/// OnAdding throws, the handler is not added.
		/// </summary>
		public void AddHandler(SettingsRequestHandler handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException(nameof(handler));
			}

			handler.OnAdding(this);
			_HandlerList.AddLast(handler);
			handler.OnAdded(this);
		}

		public bool RemoveHandler(SettingsRequestHandler handler)
		{
			if (handler == null)
			{
				throw new ArgumentNullException(nameof(handler));
			}

			// Both callbacks run whether or not the handler was in the list; the returned bool
			// tells which.
			handler.OnRemoving(this);
			var result = _HandlerList.Remove(handler);
			handler.OnRemoved(this);
			return result;
		}

		/// <summary>
		/// Final fallback for writes, reached only when no storage entry matches and every handler
		/// returned null; subclasses override it to serve more properties.
		/// </summary>
		protected virtual Result OnSetValue(SettingsName name, object value)
		{
			throw PropertyNotFoundException.Create(name);
		}

		protected virtual Result OnSetMetadata(SettingsName name, SettingsBaseItemMetadata metadata)
		{
			throw PropertyNotFoundException.Create(name);
		}

		protected virtual SettingsItem OnGetItem(SettingsName name)
		{
			throw PropertyNotFoundException.Create(name);
		}
		
		/// <summary>
		/// Returns an empty list rather than throwing, so listing still succeeds when a subclass
		/// adds nothing.
		/// </summary>
		protected virtual IReadOnlyList<SettingsItem> OnGetItemList(string pattern, Predicate<SettingsBaseItemMetadata> metadataFilter)
		{
			return new List<SettingsItem>().AsReadOnly();
		}
		
		protected virtual void OnValueChanging(ValueChangingEventArgs e)
		{
			this.ValueChanging?.Invoke(this, e);
		}

		protected virtual void OnValueChanged(ValueChangedEventArgs e)
		{
			this.ValueChanged?.Invoke(this, e);
		}

		protected virtual void OnMetadataChanging(MetadataChangingEventArgs e)
		{
			this.MetadataChanging?.Invoke(this, e);
		}

		protected virtual void OnMetadataChanged(MetadataChangedEventArgs e)
		{
			this.MetadataChanged?.Invoke(this, e);
		}

		protected virtual void OnValueChangeDiagnostic(ValueChangeDiagnosticEventArgs e)
		{
			this.ValueChangeDiagnostic?.Invoke(this, e);
		}

		/// <summary>
		/// An empty leading part is what TranslateToGlobal prepends to address global entries, so
		/// callers may not supply one.
		/// </summary>
		private void ValidateName(ref SettingsName name)
		{
			if (name.PartCount == 0)
			{
				throw new ArgumentException("Name must not be empty");
			}

			if (name[0] == string.Empty)
			{
				throw new ArgumentException("First part of the name must not be empty");
			}
		}

		/// <summary>
		/// Prepends an empty part, giving the global form of the name.
		/// </summary>
		private SettingsName TranslateToGlobal(SettingsName pluginPropertyName)
		{
			return new SettingsName(string.Empty, (string)pluginPropertyName);
		}

		/// <summary>
		/// Prepends ContractName to address the plugin's own entries.
		/// </summary>
		private SettingsName TranslateToLocal(SettingsName pluginPropertyName)
		{
			return new SettingsName(ContractName, (string)pluginPropertyName);
		}

		private static IEnumerable<SettingsItem> ThrowingUnion(IEnumerable<SettingsItem> first, IEnumerable<SettingsItem> second)
		{
			// One set spans both sequences, so a name repeated within first, or shared between
			// first and second, throws.
			var set = new HashSet<SettingsItem>(new PluginSettingsItemComparer());

			foreach (SettingsItem item in first)
			{
				if (set.Add(item))
				{
					yield return item;
				}
				else
				{
					throw new DuplicatePropertyException($"Settings property \"{item.Name.Invariant}\" already exists");
				}
			}

			foreach (SettingsItem item in second)
			{
				if (set.Add(item))
				{
					yield return item;
				}
				else
				{
					throw new DuplicatePropertyException($"Settings property \"{item.Name.Invariant}\" already exists");
				}
			}
		}
		
		private readonly IPluginCommandRouter _CommandRouter;
		private readonly ISettingsStorage _Storage;
		private readonly LinkedList<SettingsRequestHandler> _HandlerList;
		/// <summary>
		/// As a static field of a generic class, the logger is separate for each TPlugin and is
		/// obtained for that type.
		/// </summary>
		private static readonly ILog _Logger = LogManager.GetLogger(typeof(TPlugin));

		/// <summary>
		/// Items count as equal when their Name values are equal; null items hash to 0.
		/// </summary>
		private sealed class PluginSettingsItemComparer : EqualityComparer<SettingsItem>
		{
			public override bool Equals(SettingsItem x, SettingsItem y)
			{
				return Equals(x?.Name, y?.Name);
			}

			public override int GetHashCode(SettingsItem obj)
			{
				if (obj == null)
				{
					return 0;
				}
				return obj.Name.GetHashCode();
			}
		}
	}
}
