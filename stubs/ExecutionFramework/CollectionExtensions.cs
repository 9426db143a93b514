// Stand-in for the host runtime's collection extensions, which can't be had here: GetLength() on a collection.
using System.Collections.Generic;

namespace NationalInstruments
{
    /// <summary>
    /// Extensions on collections.
    /// </summary>
    public static class CollectionExtensions
    {
        /// <summary>
        /// The number of items in the collection.
        /// </summary>
        public static int GetLength<T>(this ICollection<T> collection)
        {
            return collection.Count;
        }
    }
}
