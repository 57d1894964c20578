// Stand-in for Torritix.Asimov.Configuration.Storage of the maker's configuration library, which
// can't be had here: where a settings class is kept.
using System.IO;
using System.Xml.Linq;

namespace Torritix.Asimov.Configuration.Storage
{
    /// <summary>
    /// Keeps a settings class as XML.
    /// </summary>
    public abstract class ConfigStorage
    {
        /// <summary>
        /// The kept XML, or null when nothing is kept yet.
        /// </summary>
        internal abstract XElement Read();

        internal abstract void Write(XElement root);
    }

    /// <summary>
    /// Keeps a settings class in an XML file.
    /// </summary>
    public sealed class XmlFileStorage : ConfigStorage
    {
        private readonly string _PathName;

        public XmlFileStorage(string pathName)
        {
            _PathName = pathName;
        }

        internal override XElement Read()
        {
            return File.Exists(_PathName) ? XDocument.Load(_PathName).Root : null;
        }

        internal override void Write(XElement root)
        {
            lock (this)
            {
                new XDocument(root).Save(_PathName);
            }
        }
    }
}
