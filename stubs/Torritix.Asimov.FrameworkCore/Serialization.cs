// Stand-in for Torritix.Asimov.FrameworkCore.Serialization of the maker's general library, which
// can't be had here: an object writes its fields as child elements of an element named after it,
// and reads them back.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Xml;
using System.Xml.Linq;
using Torritix.Asimov.Configuration;

namespace Torritix.Asimov.FrameworkCore.Serialization
{
    /// <summary>
    /// Writes the fields of an object.
    /// </summary>
    public interface ISelfSerializer
    {
        void Write(string name, string value);

        void Write(string name, bool value);

        void Write<T>(string name, IEnumerable<T> collection, Action<ISelfSerializer, T> writeEntry);
    }

    /// <summary>
    /// Reads the fields of an object; a missing field reads as null or false.
    /// </summary>
    public interface ISelfDeserializer
    {
        string ReadString(string name);

        bool ReadBoolean(string name);

        TCollection ReadCollection<TCollection, T>(string name, Func<TCollection> create, Func<ISelfDeserializer, T> readEntry)
            where TCollection : class, ICollection<T>;
    }

    /// <summary>
    /// Writes and reads one entry of a collection.
    /// </summary>
    public static class Entry
    {
        public static void Write(ISelfSerializer writer, string value)
        {
            writer.Write("Entry", value);
        }

        public static string ReadString(ISelfDeserializer reader)
        {
            return reader.ReadString("Entry");
        }
    }

    /// <summary>
    /// Writes objects as child elements of an element.
    /// </summary>
    public sealed class XSerializer : ISelfSerializer
    {
        private readonly XElement _Element;

        public XSerializer(XElement element)
        {
            _Element = element;
        }

        /// <summary>
        /// Adds an element of the name holding the metadata's fields.
        /// </summary>
        public void Write(string name, ConfigMetadata metadata)
        {
            var element = new XElement(name);
            metadata.Serialize(new XSerializer(element));
            _Element.Add(element);
        }

        public void Write(string name, string value)
        {
            if (value != null)
            {
                _Element.Add(new XElement(name, value));
            }
        }

        public void Write(string name, bool value)
        {
            _Element.Add(new XElement(name, XmlConvert.ToString(value)));
        }

        public void Write<T>(string name, IEnumerable<T> collection, Action<ISelfSerializer, T> writeEntry)
        {
            if (collection != null)
            {
                var element = new XElement(name);
                var serializer = new XSerializer(element);
                foreach (T item in collection)
                {
                    writeEntry(serializer, item);
                }
                _Element.Add(element);
            }
        }
    }

    /// <summary>
    /// Reads objects from the child elements of an element. Entries of a collection are read in
    /// order, one element each.
    /// </summary>
    public sealed class XDeserializer : ISelfDeserializer
    {
        private readonly Queue<XElement> _Elements;

        public XDeserializer(XElement element)
        {
            _Elements = new Queue<XElement>(element.Elements());
        }

        /// <summary>
        /// Reads the metadata from the element of the name; null when there is none.
        /// </summary>
        public T ReadValue<T>(string name)
            where T : ConfigMetadata, new()
        {
            XElement element = Find(name);
            if (element == null)
            {
                return null;
            }
            var value = new T();
            value.Deserialize(new XDeserializer(element));
            return value;
        }

        public string ReadString(string name)
        {
            return Find(name)?.Value;
        }

        public bool ReadBoolean(string name)
        {
            XElement element = Find(name);
            return element != null && XmlConvert.ToBoolean(element.Value);
        }

        public TCollection ReadCollection<TCollection, T>(string name, Func<TCollection> create, Func<ISelfDeserializer, T> readEntry)
            where TCollection : class, ICollection<T>
        {
            XElement element = Find(name);
            if (element == null)
            {
                return null;
            }
            TCollection collection = create();
            var reader = new XDeserializer(element);
            while (reader._Elements.Count > 0)
            {
                collection.Add(readEntry(reader));
            }
            return collection;
        }

        /// <summary>
        /// Takes the next element of the name, skipping those before it.
        /// </summary>
        private XElement Find(string name)
        {
            if (!_Elements.Any(element => element.Name.LocalName == name))
            {
                return null;
            }
            XElement found;
            while ((found = _Elements.Dequeue()).Name.LocalName != name)
            {
            }
            return found;
        }
    }
}
