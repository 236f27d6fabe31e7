using System.Collections.Generic;
using System.Linq;

namespace System
{
    /// <summary>
    /// ForEach and Join on any sequence (arrays, dictionaries, LINQ results).
    /// </summary>
    public static class EnumerableExtensions
    {
        public static void ForEach<T>(this IEnumerable<T> source, Action<T> action)
        {
            foreach (var item in source)
            {
                action(item);
            }
        }

        /// <summary>
        /// Runs the action on the query's worker threads.
        /// </summary>
        public static void ForEach<T>(this ParallelQuery<T> source, Action<T> action)
        {
            source.ForAll(action);
        }

        public static string Join(this IEnumerable<string> source, string separator)
        {
            return string.Join(separator, source);
        }

        public static string Join<T>(this IEnumerable<T> source, Func<T, string> selector, string separator)
        {
            return string.Join(separator, source.Select(selector));
        }
    }
}
