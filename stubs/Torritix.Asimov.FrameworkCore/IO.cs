// Stand-in for Torritix.Asimov.FrameworkCore.IO of the maker's general library, which can't be had
// here: a path of parts split on a separator.
using System.Linq;

namespace Torritix.Asimov.FrameworkCore.IO
{
    /// <summary>
    /// The '.' separator.
    /// </summary>
    public sealed class Dot
    {
        internal const char Separator = '.';
    }

    /// <summary>
    /// A path whose parts are separated by dots.
    /// </summary>
    public struct Path<TSeparator>
    {
        private readonly string[] _Parts;

        public Path(string path)
        {
            _Parts = path.Split(Dot.Separator);
        }

        private Path(string[] parts)
        {
            _Parts = parts;
        }

        /// <summary>
        /// The path without its first count parts.
        /// </summary>
        public Path<TSeparator> Subpath(int count)
        {
            return new Path<TSeparator>(_Parts.Skip(count).ToArray());
        }

        public override string ToString()
        {
            return string.Join(Dot.Separator, _Parts);
        }
    }
}
