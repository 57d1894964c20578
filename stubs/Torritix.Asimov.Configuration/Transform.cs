// Stand-in for Torritix.Asimov.Configuration.Transform of the maker's configuration library,
// which can't be had here: the XML importer and the exporter interface.
using System;
using System.IO;
using System.Xml.Linq;

namespace Torritix.Asimov.Configuration.Transform
{
    /// <summary>
    /// Reads a settings class from XML in the form the Configuration stand-in describes.
    /// </summary>
    public sealed class XmlImporter
    {
        internal XElement Root { get; }

        public XmlImporter(Stream stream, bool leaveOpen)
        {
            Root = XDocument.Load(stream).Root;
        }
    }

    /// <summary>
    /// Receives the properties of an exported settings class.
    /// </summary>
    public interface IConfigExporter
    {
        void Start();

        void EnterScope(string scopeName);

        void Add(string propertyName, Type valueType, object propertyValue, bool isDefault, ConfigMetadata configMetadata);

        void ExitScope(string scopeName);

        void Finish();
    }
}
