/*
 * Boxes int, long and float values in classes, so Option's Map and GetOrElse overloads can choose
 * their result type from the wrapper a function returns. Each subclass redeclares Value as a
 * property whose private setter writes the inherited public field.
 */
using Selririx.Moefan.Utils;

namespace Selririx.Moefan.Utils
{
    public abstract class WrappedStruct<T> {
        public T Value;
    }
    public class WrappedInt : WrappedStruct<int>
    {
        public int Value {
            get { return base.Value; }
            private set { base.Value = value; }
        }
        public WrappedInt(int value) {
            this.Value = value;
        }
    }
    public class WrappedLong : WrappedStruct<long>
    {
        public long Value {
            get { return base.Value; }
            private set { base.Value = value; }
        }
        public WrappedLong(long value) {
            this.Value = value;
        }
    }
    public class WrappedFloat : WrappedStruct<float>
    {
        public float Value {
            get { return base.Value; }
            private set { base.Value = value; }
        }
        public WrappedFloat(float value) {
            this.Value = value;
        }
    }
}
