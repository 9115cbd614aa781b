/*
 * Functional helpers over List<T> that return fresh lists, Option values or bools, and none of
 * them modifies the list passed in. Option results are Some wrapping the found element, or None
 * when nothing is found.
 */
namespace Selririx.Moefan.Utils.Extensions
{
    using System;
    using System.Collections.Generic;

    public static class ListExtensions
    {
        public static List<T> Filter<T>(this List<T> list, Func<T, bool> filter)
        {
            // Elements keep their original order. An empty input or no matches gives an empty
            // list, never null.
            List<T> result = new List<T>();
            foreach (T value in list)
            {
                if (filter(value))
                {
                    result.Add(value);
                }
            }
            return result;
        }

        public static List<T> FilterNot<T>(this List<T> list, Func<T, bool> filter)
        {
            // Reuses Filter with the predicate negated: FilterNot(x => x > 2) on [1, 3, 2] gives
            // [1, 2].
            return list.Filter(value => !filter(value));
        }

        public static List<E> Map<T, E>(this List<T> list, Func<T, E> mapper)
        {
            // Capacity is preset to the input count because exactly one output is added per
            // element.
            List<E> result = new List<E>(list.Count);
            foreach (T value in list)
            {
                result.Add(mapper(value));
            }
            return result;
        }

        /// <summary>
        /// These overloads take mappers returning WrappedInt, WrappedLong or WrappedFloat and
        /// unwrap .Value, giving a plain List&lt;int&gt;, List&lt;long&gt; or List&lt;float&gt;.
        /// </summary>
        public static List<int> Map<T>(this List<T> list, Func<T, WrappedInt> mapper)
        {
            return list.Map<T, int>(value => mapper(value).Value);
        }

        public static List<long> Map<T>(this List<T> list, Func<T, WrappedLong> mapper)
        {
            return list.Map<T, long>(value => mapper(value).Value);
        }

        public static List<float> Map<T>(this List<T> list, Func<T, WrappedFloat> mapper)
        {
            return list.Map<T, float>(value => mapper(value).Value);
        }

        /// <summary>
        /// Stops at the first match, so later elements are never passed to filter. An empty list or
        /// no match gives None.
        /// </summary>
        public static Option<T> FindOption<T>(this List<T> list, Func<T, bool> filter)
        {
            foreach (T value in list)
            {
                if (filter(value))
                {
                    return new Some<T>(value);
                }
            }
            return new None<T>();
        }

        public static Option<T> FirstOption<T>(this List<T> list)
        {
            // An empty list gives None instead of the exception that list[0] would throw.
            if (list.Count == 0)
            {
                return new None<T>();
            }
            return new Some<T>(list[0]);
        }

        public static Option<T> LastOption<T>(this List<T> list)
        {
            if (list.Count == 0)
            {
                return new None<T>();
            }
            // Count - 1 is the last index: for Count 3 this reads list[2].
            return new Some<T>(list[list.Count - 1]);
        }

        /// <summary>
        /// 要素とインデックスの組のリストを返す
        /// </summary>
        public static List<UniRx.Tuple<T, int>> ZipWithIndex<T>(this List<T> list)
        {
            // Pairs each element with its position: [a, b] becomes [(a, 0), (b, 1)].
            List<UniRx.Tuple<T, int>> result = new List<UniRx.Tuple<T, int>>(list.Count);
            for (int i = 0; i < list.Count; i++)
            {
                result.Add(new UniRx.Tuple<T, int>(list[i], i));
            }
            return result;
        }

        /// <summary>
        /// 値のある Option の値だけを集める
        /// </summary>
        public static List<T> Flatten<T>(this List<Option<T>> list)
        {
            List<T> result = new List<T>();
            foreach (Option<T> value in list)
            {
                // Which entries add a value is decided by Option.ForEach.
                value.ForEach(v => result.Add(v));
            }
            return result;
        }

        public static bool IsEmpty<T>(this List<T> list)
        {
            // IsEmpty and NonEmpty both throw NullReferenceException on a null list rather than
            // treating it as empty.
            return list.Count == 0;
        }

        public static bool NonEmpty<T>(this List<T> list)
        {
            return list.Count > 0;
        }
    }
}
