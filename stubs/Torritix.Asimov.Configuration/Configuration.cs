// Stand-in for the maker's configuration library Torritix.Asimov.Configuration, which can't be
// had here. A settings class is `sealed class X : Config<X>` whose public static ConfigValue<T>
// properties call Get(default[, metadata]) and Set(value); the property name is its path. Values
// are kept in memory per class, imported from and written to one plain XML form:
// <X><Name>value</Name><List><Entry>a</Entry><Entry>b</Entry></List></X>, and a property whose
// metadata was changed also holds <Metadata> with the metadata's fields.
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Globalization;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;
using System.Xml.Linq;
using Torritix.Asimov.Configuration.Selector;
using Torritix.Asimov.Configuration.Transform;
using Torritix.Asimov.FrameworkCore.IO;
using Torritix.Asimov.FrameworkCore.Serialization;
using Torritix.Enterprise.Client.Framework.Contract;

namespace Torritix.Asimov.Configuration
{
    /// <summary>
    /// Marks a settings class.
    /// </summary>
    public interface IConfig
    {
    }

    /// <summary>
    /// Metadata of a settings property, written with its value.
    /// </summary>
    public abstract class ConfigMetadata
    {
        public abstract void Serialize(ISelfSerializer objWriter);

        public abstract void Deserialize(ISelfDeserializer objReader);
    }

    /// <summary>
    /// The value of a settings property.
    /// </summary>
    public sealed class ConfigValue<T>
    {
        private readonly T _Value;

        public ConfigValue(T value)
        {
            _Value = value;
        }

        public static explicit operator T(ConfigValue<T> value)
        {
            return value._Value;
        }

        public static implicit operator ConfigValue<T>(T value)
        {
            return new ConfigValue<T>(value);
        }
    }

    /// <summary>
    /// Base of a settings class.
    /// </summary>
    public abstract class Config<T> : IConfig
        where T : Config<T>
    {
        internal static readonly ConfigClass Class = new ConfigClass(typeof(T));

        protected static ConfigValue<TValue> Get<TValue>(TValue defaultValue, ConfigMetadata metadata = null, [CallerMemberName] string name = null)
        {
            return new ConfigValue<TValue>((TValue)Class.Get(name, typeof(TValue), defaultValue, metadata).Value);
        }

        protected static void Set<TValue>(ConfigValue<TValue> value, [CallerMemberName] string name = null)
        {
            Class.SetValue(name, (TValue)value);
        }

        public static bool Exists(Path<Dot> path)
        {
            return Class.Find(path.ToString()) != null;
        }

        public static object GetValue(Path<Dot> path)
        {
            return Class.Find(path.ToString()).Value;
        }

        /// <summary>
        /// Sets the value, converted to the property's type; null on success.
        /// </summary>
        public static Result SetValue(Path<Dot> path, object value)
        {
            ConfigProperty property = Class.Find(path.ToString());
            Class.SetValue(property.Name, ConfigClass.Convert(value, property.Type));
            return null;
        }

        public static ConfigMetadata GetMetadata(Path<Dot> path)
        {
            return Class.Find(path.ToString()).Metadata;
        }

        /// <summary>
        /// Sets the metadata; null on success.
        /// </summary>
        public static Result SetMetadata(Path<Dot> path, ConfigMetadata metadata)
        {
            ConfigProperty property = Class.Find(path.ToString());
            property.Metadata = metadata;
            property.IsMetadataChanged = true;
            Class.Save();
            return null;
        }
    }

    /// <summary>
    /// Resets, imports, configures and exports settings classes.
    /// </summary>
    public static class ConfigManager
    {
        /// <summary>
        /// Sets every property of the class back to its default.
        /// </summary>
        public static void ResetAll(Type type, bool notify)
        {
            ConfigClass.Of(type).Reset();
        }

        /// <summary>
        /// Sets the properties that the imported XML names.
        /// </summary>
        public static void Import(Type type, XmlImporter importer, bool notify)
        {
            ConfigClass.Of(type).Read(importer.Root);
        }

        /// <summary>
        /// Reads the class from the selector's storage now and writes every later change back to it.
        /// </summary>
        public static void Configure(Type type, FirstReadLastWriteSelector selector, bool notify)
        {
            ConfigClass configClass = ConfigClass.Of(type);
            configClass.Read(selector.Read());
            configClass.Selector = selector;
        }

        /// <summary>
        /// Hands each property of the class to the exporter inside a scope named after the class.
        /// </summary>
        public static void Export(Type type, IConfigExporter exporter, bool notify)
        {
            ConfigClass configClass = ConfigClass.Of(type);
            exporter.Start();
            exporter.EnterScope(type.Name);
            foreach (ConfigProperty property in configClass.Properties)
            {
                exporter.Add(property.Name, property.Type, property.Value, Equals(property.Value, property.DefaultValue), property.Metadata);
            }
            exporter.ExitScope(type.Name);
            exporter.Finish();
        }
    }

    /// <summary>
    /// One property of a settings class.
    /// </summary>
    internal sealed class ConfigProperty
    {
        public string Name { get; set; }
        public Type Type { get; set; }
        public object Value { get; set; }
        public object DefaultValue { get; set; }
        public ConfigMetadata Metadata { get; set; }
        public ConfigMetadata DefaultMetadata { get; set; }
        public bool IsMetadataChanged { get; set; }
    }

    /// <summary>
    /// The properties of one settings class and the storage its changes go to.
    /// </summary>
    internal sealed class ConfigClass
    {
        private readonly Type _Type;
        private readonly Dictionary<string, ConfigProperty> _Properties = new Dictionary<string, ConfigProperty>();

        public ConfigClass(Type type)
        {
            _Type = type;
        }

        public FirstReadLastWriteSelector Selector { get; set; }

        public static ConfigClass Of(Type type)
        {
            return (ConfigClass)typeof(Config<>).MakeGenericType(type).GetField("Class", BindingFlags.Static | BindingFlags.NonPublic).GetValue(null);
        }

        /// <summary>
        /// Every property, each registered by reading it once.
        /// </summary>
        public IEnumerable<ConfigProperty> Properties
        {
            get
            {
                return _Type.GetProperties(BindingFlags.Public | BindingFlags.Static)
                    .Where(info => info.PropertyType.IsGenericType && info.PropertyType.GetGenericTypeDefinition() == typeof(ConfigValue<>))
                    .Select(info => { info.GetValue(null); return Find(info.Name); })
                    .ToList();
            }
        }

        public ConfigProperty Get(string name, Type type, object defaultValue, ConfigMetadata metadata)
        {
            lock (_Properties)
            {
                if (!_Properties.TryGetValue(name, out ConfigProperty property))
                {
                    property = new ConfigProperty { Name = name, Type = type, Value = defaultValue, DefaultValue = defaultValue, Metadata = metadata, DefaultMetadata = metadata };
                    _Properties.Add(name, property);
                }
                return property;
            }
        }

        /// <summary>
        /// The property of the name, or null when the class has none.
        /// </summary>
        public ConfigProperty Find(string name)
        {
            PropertyInfo info = _Type.GetProperty(name, BindingFlags.Public | BindingFlags.Static);
            if (info == null || !info.PropertyType.IsGenericType || info.PropertyType.GetGenericTypeDefinition() != typeof(ConfigValue<>))
            {
                return null;
            }
            info.GetValue(null);
            lock (_Properties)
            {
                return _Properties[name];
            }
        }

        public void SetValue(string name, object value)
        {
            Find(name).Value = value;
            Save();
        }

        public void Reset()
        {
            foreach (ConfigProperty property in Properties)
            {
                property.Value = property.DefaultValue;
                property.Metadata = property.DefaultMetadata;
                property.IsMetadataChanged = false;
            }
        }

        /// <summary>
        /// Sets each property that the element holds.
        /// </summary>
        public void Read(XElement root)
        {
            if (root == null)
            {
                return;
            }
            foreach (ConfigProperty property in Properties)
            {
                XElement element = root.Element(property.Name);
                if (element == null)
                {
                    continue;
                }
                property.Value = property.Type.IsArray
                    ? ToArray(element.Elements("Entry").Select(entry => Convert(entry.Value, property.Type.GetElementType())), property.Type.GetElementType())
                    : Convert(string.Concat(element.Nodes().OfType<XText>().Select(text => text.Value)), property.Type);
                XElement metadataElement = element.Element("Metadata");
                if (metadataElement != null && property.Metadata != null)
                {
                    ConfigMetadata metadata = (ConfigMetadata)Activator.CreateInstance(property.Metadata.GetType());
                    metadata.Deserialize(new XDeserializer(metadataElement));
                    property.Metadata = metadata;
                    property.IsMetadataChanged = true;
                }
            }
        }

        /// <summary>
        /// Writes every property to the storage, when the class is configured on one.
        /// </summary>
        public void Save()
        {
            if (Selector == null)
            {
                return;
            }
            var root = new XElement(_Type.Name);
            foreach (ConfigProperty property in Properties)
            {
                var element = new XElement(property.Name);
                if (property.Value is Array array)
                {
                    element.Add(array.Cast<object>().Select(item => new XElement("Entry", ToText(item))));
                }
                else if (property.Value != null)
                {
                    element.Add(ToText(property.Value));
                }
                if (property.IsMetadataChanged)
                {
                    new XSerializer(element).Write("Metadata", property.Metadata);
                }
                root.Add(element);
            }
            Selector.Write(root);
        }

        /// <summary>
        /// The value converted to the type: as it is when it already has the type, else from its
        /// invariant text.
        /// </summary>
        public static object Convert(object value, Type type)
        {
            if (value == null || type.IsInstanceOfType(value))
            {
                return value;
            }
            if (type.IsArray && value is System.Collections.IEnumerable items && !(value is string))
            {
                return ToArray(items.Cast<object>().Select(item => Convert(item, type.GetElementType())), type.GetElementType());
            }
            return TypeDescriptor.GetConverter(type).ConvertFromInvariantString(value is string text ? text : ToText(value));
        }

        private static string ToText(object value)
        {
            return TypeDescriptor.GetConverter(value.GetType()).ConvertToInvariantString(value);
        }

        private static Array ToArray(IEnumerable<object> items, Type elementType)
        {
            object[] itemArray = items.ToArray();
            Array array = Array.CreateInstance(elementType, itemArray.Length);
            Array.Copy(itemArray, array, itemArray.Length);
            return array;
        }
    }
}
