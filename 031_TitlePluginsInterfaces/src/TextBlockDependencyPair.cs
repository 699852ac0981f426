/*
 * Holds a dependent and a main text block name, a value-to-value mapping and a default, as
 * RegexDepndencyLoader fills them.
 */
using System.Collections.Generic;

namespace TitlePluginsInterfaces
{
    public class TextBlockDependencyPair
    {
        private readonly Dictionary<string, string> _dependenies = new Dictionary<string, string>();

        public string Dependent { get; set; }
        public string Main { get; set; }

        /// <summary>
        /// Read-only reference; callers add entries to the returned dictionary.
        /// </summary>
        public Dictionary<string, string> Dependencies
        {
            get { return _dependenies; }
        }
        public string DefaultValue { get; set; }
    }
}
