/*
 * Null-tolerant dictionary helpers built on Option. Lookups return None or a default instead of
 * throwing, and iteration and mapping treat a null dictionary as having no entries.
 */
namespace Selririx.Moefan.Utils.Extensions
{
    using System;
    using System.Collections.Generic;

    public static class DictionaryExtensions
    {
        public static Option<V> GetValueOption<K, V>(this IDictionary<K, V> dic, K key)
        {
            // A null or empty dictionary gives None before TryGetValue is reached, so a null key
            // on an empty dictionary does not throw.
            if (dic.IsNullOrEmpty()) return new None<V>();

            V value;
            return dic.TryGetValue(key, out value) ? new Some<V>(value) : new None<V>();
        }

        /// <summary>
        /// The default value is evaluated by the caller on every call; the Func overload below
        /// hands its factory to GetOrElse instead.
        /// </summary>
        public static V GetValueOrElse<K, V>(this IDictionary<K, V> dic, K key, V value)
        {
            return dic.GetValueOption(key).GetOrElse(value);
        }

        public static V GetValueOrElse<K, V>(this IDictionary<K, V> dic, K key, Func<V> elser)
        {
            return dic.GetValueOption(key).GetOrElse(elser);
        }

        public static void ForEach<K, V>(this IDictionary<K, V> dic, Action<KeyValuePair<K, V>> action)
        {
            if (dic.IsDefined())
            {
                foreach (KeyValuePair<K, V> pair in dic)
                {
                    action(pair);
                }
            }
        }

        public static List<E> Map<K, V, E>(this IDictionary<K, V> dic, Func<KeyValuePair<K, V>, E> mapper)
        {
            // Pairs are copied in the dictionary's enumeration order; a null dictionary yields an
            // empty list before mapping.
            List<KeyValuePair<K, V>> list = new List<KeyValuePair<K, V>>();
            dic.ForEach(pair =>
            {
                list.Add(pair);
            });

            return list.Map(mapper);
        }

        public static bool IsNullOrEmpty<K, V>(this IDictionary<K, V> dic)
        {
            return dic == null || dic.Count == 0;
        }

        public static bool IsDefined<K, V>(this IDictionary<K, V> dic)
        {
            return dic != null;
        }
    }
}
