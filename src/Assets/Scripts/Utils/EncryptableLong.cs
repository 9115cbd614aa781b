/*
 * The long counterpart of EncryptInt: the value is stored XOR-masked with GlobalSetting.EncKey and
 * unmasked by the Value getter. Each operator works on unmasked values and returns a newly masked
 * instance without changing its operands. The mixed forms take an int, not a long, for the plain
 * side.
 */
namespace Selririx.Moefan.Utils
{
    using Selririx.Moefan.Managers;

    public class EncryptLong
    {
        private long _v;

        public EncryptLong() : this(0) { }

        public EncryptLong(long v)
        {
            Value = v;
        }

        public long Value
        {
            get
            {
                // The key is widened to long for the XOR, so one key serves both EncryptInt and
                // EncryptLong; as with EncryptInt, it must not change between set and get.
                return _v ^ GlobalSetting.EncKey;
            }
            set
            {
                _v = value ^ GlobalSetting.EncKey;
            }
        }

        public static EncryptLong operator +(EncryptLong a, EncryptLong b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a.Value + b.Value;
            return res;
        }

        public static EncryptLong operator +(EncryptLong a, int b)
        {
            EncryptLong res = new EncryptLong();
            // The int operand is widened to long, so the sum is computed in 64 bits, and overflow
            // follows the surrounding checked or unchecked context.
            res.Value = a.Value + b;
            return res;
        }

        public static EncryptLong operator +(int a, EncryptLong b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a + b.Value;
            return res;
        }

        public static EncryptLong operator *(EncryptLong a, EncryptLong b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a.Value * b.Value;
            return res;
        }

        public static EncryptLong operator *(EncryptLong a, int b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a.Value * b;
            return res;
        }

        public static EncryptLong operator *(int a, EncryptLong b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a * b.Value;
            return res;
        }

        public static EncryptLong operator -(EncryptLong a, EncryptLong b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a.Value - b.Value;
            return res;
        }

        public static EncryptLong operator -(EncryptLong a, int b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a.Value - b;
            return res;
        }

        public static EncryptLong operator -(int a, EncryptLong b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a - b.Value;
            return res;
        }

        public static EncryptLong operator /(EncryptLong a, EncryptLong b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a.Value / b.Value;
            // Long division truncates toward zero, and a zero divisor throws
            // DivideByZeroException.
            return res;
        }

        public static EncryptLong operator /(EncryptLong a, int b)
        {
            EncryptLong res = new EncryptLong();
            res.Value = a.Value / b;
            return res;
        }

        public static EncryptLong operator /(int a, EncryptLong b)
        {
            EncryptLong res = new EncryptLong();
            // Here a is widened to long before dividing, so 7 / b with b.Value 2 yields 3.
            res.Value = a / b.Value;
            return res;
        }
    }
}
