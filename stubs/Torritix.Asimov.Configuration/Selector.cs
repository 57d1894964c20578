// Stand-in for Torritix.Asimov.Configuration.Selector of the maker's configuration library, which
// can't be had here: which storage a settings class is read from and written to.
using System.Linq;
using System.Xml.Linq;
using Torritix.Asimov.Configuration.Storage;

namespace Torritix.Asimov.Configuration.Selector
{
    /// <summary>
    /// Reads from the first storage that keeps something and writes to the last one.
    /// </summary>
    public sealed class FirstReadLastWriteSelector
    {
        private readonly ConfigStorage[] _Storages;

        public FirstReadLastWriteSelector(ConfigStorage[] storages)
        {
            _Storages = storages;
        }

        internal XElement Read()
        {
            return _Storages.Select(storage => storage.Read()).FirstOrDefault(root => root != null);
        }

        internal void Write(XElement root)
        {
            _Storages.Last().Write(root);
        }
    }
}
