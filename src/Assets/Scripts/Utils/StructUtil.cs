/*
 * Adds Wrap extension methods that turn int, long, float and bool values into wrapper objects, and
 * defines the bool wrapper, whose Value is set by its constructor and is read-only outside the
 * class.
 */
using UnityEngine;

namespace Selririx.Moefan.Utils
{
    //bool 型
    public class WrappedBool : WrappedStruct<bool>
    {
        public WrappedBool(bool value)
        {
            Value = value;
        }

        public bool Value { get; private set; }
    }

    public static class StructUtil
    {
        public static WrappedInt Wrap(this int value)
        {
            return new WrappedInt(value);
        }

        public static WrappedLong Wrap(this long value)
        {
            return new WrappedLong(value);
        }

        public static WrappedFloat Wrap(this float value)
        {
            return new WrappedFloat(value);
        }

        public static WrappedBool Wrap(this bool value)
        {
            return new WrappedBool(value);
        }
    }
}
