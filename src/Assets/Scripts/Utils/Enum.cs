/*
 * Generic wrappers over System.Enum for an enum type T: parsing that throws, parsing that returns
 * an Option, and listing all values.
 */
namespace Selririx.Moefan.Utils
{
    using Selririx.Moefan.Utils.Extensions;
    using System;
    using System.Collections.Generic;

    public class Enum<T>
    {
        public static T Parse(string value, bool ignoreCase = true)
        {
            // Case is ignored by default. An unknown name throws ArgumentException, and a numeric
            // string such as "3" parses even when no member has that value.
            return (T)System.Enum.Parse(typeof(T), value, ignoreCase);
        }

        public static Option<T> ParseOption(string value, bool ignoreCase = true)
        {
            if (value.IsDefined())
            {
                T result;
                try
                {
                    result = Parse(value, ignoreCase);
                }
                catch (System.ArgumentException e)
                {
                    UnityEngine.Debug.Log("Enum parse error. "+ e.Message + " / "+ value);
                    return new None<T>();
                }
                return new Some<T>(result);
            }
            else
            {
                return new None<T>();
            }
        }

        public static List<T> GetValues() {
            List<T> result = new List<T>();

            // Values come in System.Enum.GetValues order, which is sorted by their underlying
            // values.
            foreach(var obj in System.Enum.GetValues(typeof(T)))
            {
                result.Add((T)obj);
            }

            return result;
        }
    }
}
