#region Using Directives

using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;

#endregion

namespace TelmeNix.Collections.Generic {
	public static class Extensions
	{
	    /// <summary>
	    /// Returns default(TValue) both for a missing key and for a stored default, so a result of
	    /// 0 or null cannot tell the two apart.
	    /// </summary>
	    public static TValue ValueOrDefault<TKey, TValue>(this IDictionary<TKey, TValue> source, TKey key)
	    {
	        var value = default(TValue);
	        // A null key short-circuits to the default instead of reaching ContainsKey, which
	        // would throw ArgumentNullException for standard dictionaries.
	        if (key != null && source.ContainsKey(key))
	        {
	            value = source[key];
	        }
	        return value;
	    }
        /// <summary>
        /// Separate overload because IReadOnlyDictionary does not derive from IDictionary, so
        /// read-only dictionaries could not use the other one.
        /// </summary>
        public static TValue ValueOrDefault<TKey, TValue>(this IReadOnlyDictionary<TKey, TValue> source, TKey key)
        {
            var value = default(TValue);
            if (key != null && source.ContainsKey(key))
            {
                value = source[key];
            }
            return value;
        }
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> proc)
        {
            foreach (var it in source)
            {
                proc(it);
            }
        }
        /// <summary>
        /// Returns the same sequence, so a lazy source is enumerated again by the caller after proc
        /// has run.
        /// </summary>
        public static IEnumerable<T> ForEachF<T>(this IEnumerable<T> source, Action<T> proc)
        {
            source.ForEach(proc);
            return source;
        }
        /// <summary>
        ///     returns a readonly wrapper without copying the entire content.
        /// </summary>
        /// <typeparam name="T">the type of elements in this collection.</typeparam>
        /// <param name="source">the collection to be wrapped readonly.</param>
        public static ReadOnlyCollection<T> ToReadOnlyCollection<T>(this IList<T> source)
        {
            // Later changes to source show through this view.
            return new ReadOnlyCollection<T>(source);
        }
        /// <summary>
        ///     returns a readonly wrapper without copying the entire content.
        /// </summary>
        /// <typeparam name="TKey">the type of keys in this dictionary.</typeparam>
        /// <typeparam name="TValue">the type of value in this dictionary.</typeparam>
        /// <param name="source">the dictionary to be wrapped readonly.</param>
        public static ReadOnlyDictionary<TKey, TValue> ToReadOnlyDictionary<TKey, TValue>(this IDictionary<TKey, TValue> source)
        {
            return new ReadOnlyDictionary<TKey, TValue>(source);
        }
        /// <summary>
        ///     adds an entry to the list or creates a new list with that entry if the list doesn't exist.
        /// </summary>
        /// <typeparam name="TEntry">the type of elements in the list.</typeparam>
        /// <param name="source">the locally defined list or null.</param>
        /// <param name="entry">a element to add to the list.</param>
        /// <returns>the list with (entry), or simply new List{EntryType}.</returns>
        public static List<TEntry> AddOrCreate<TEntry>(this List<TEntry> source, TEntry entry)
        {
            // Only this returned list holds the entry when source is null, so callers must assign
            // the result back, as in list = list.AddOrCreate(x).
            var list = source ?? new List<TEntry>();
            list.Add(entry);
            return list;
        }
	}
}
