// Stand-in for Carpa's TagLibrary and Platform: only the members this project calls.
using System;
using System.Collections.Generic;

namespace Carpa.Web.Script
{
    /// <summary>
    /// The control types that pages may use as tags, by tag name (the type name).
    /// </summary>
    public class TagLibrary
    {
        private readonly Dictionary<string, Type> tags = new Dictionary<string, Type>(StringComparer.OrdinalIgnoreCase);

        public void RegisterTag(Type type)
        {
            tags[type.Name] = type;
        }

        /// <summary>Adds every tag of library to this one.</summary>
        public void Merge(TagLibrary library)
        {
            foreach (var tag in library.tags)
            {
                tags[tag.Key] = tag.Value;
            }
        }
    }

    public static class Platform
    {
        private static readonly Dictionary<string, TagLibrary> libraries = new Dictionary<string, TagLibrary>();

        /// <summary>The tag library of that name, made empty on first use.</summary>
        public static TagLibrary GetTagLibrary(string name)
        {
            lock (libraries)
            {
                TagLibrary library;
                if (!libraries.TryGetValue(name, out library))
                {
                    library = new TagLibrary();
                    libraries[name] = library;
                }
                return library;
            }
        }
    }
}
