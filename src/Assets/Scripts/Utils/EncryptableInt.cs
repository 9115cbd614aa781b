/*
 * Holds an int in memory only in XOR-masked form, using the shared key GlobalSetting.EncKey. The
 * Value property masks on set and unmasks on get. Because XOR is its own inverse, storing 5 keeps
 * 5 ^ key, and reading gives (5 ^ key) ^ key = 5. Each arithmetic operator unmasks its operands,
 * computes on plain ints and masks the result into a new instance, leaving the operands unchanged.
 */
namespace Selririx.Moefan.Utils
{
    using Selririx.Moefan.Managers;

    public class EncryptInt
    {
        /// <summary>
        /// Masked form of the value; read and write it only through Value.
        /// </summary>
        private int _v;

        public EncryptInt() : this(0) { }

        public EncryptInt(int v)
        {
            Value = v;
        }

        /// <summary>
        /// Reading relies on EncKey being the same as when the value was set; if the key changed in
        /// between, Value returns a different number.
        /// </summary>
        public int Value
        {
            get
            {
                return _v ^ GlobalSetting.EncKey;
            }
            set
            {
                _v = value ^ GlobalSetting.EncKey;
            }
        }

        public static EncryptInt operator +(EncryptInt a, EncryptInt b)
        {
            EncryptInt res = new EncryptInt();
            // This is plain int arithmetic, so overflow behaves as in the surrounding checked or
            // unchecked context, and a null operand throws NullReferenceException.
            res.Value = a.Value + b.Value;
            return res;
        }

        public static EncryptInt operator +(EncryptInt a, int b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a.Value + b;
            return res;
        }

        public static EncryptInt operator +(int a, EncryptInt b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a + b.Value;
            return res;
        }

        public static EncryptInt operator *(EncryptInt a, EncryptInt b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a.Value * b.Value;
            return res;
        }

        public static EncryptInt operator *(EncryptInt a, int b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a.Value * b;
            return res;
        }

        public static EncryptInt operator *(int a, EncryptInt b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a * b.Value;
            return res;
        }

        public static EncryptInt operator -(EncryptInt a, EncryptInt b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a.Value - b.Value;
            return res;
        }

        public static EncryptInt operator -(EncryptInt a, int b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a.Value - b;
            return res;
        }

        public static EncryptInt operator -(int a, EncryptInt b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a - b.Value;
            return res;
        }

        public static EncryptInt operator /(EncryptInt a, EncryptInt b)
        {
            EncryptInt res = new EncryptInt();
            // Integer division truncates toward zero, so 7 / 2 gives 3, and a zero divisor throws
            // DivideByZeroException.
            res.Value = a.Value / b.Value;
            return res;
        }

        public static EncryptInt operator /(EncryptInt a, int b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a.Value / b;
            return res;
        }

        public static EncryptInt operator /(int a, EncryptInt b)
        {
            EncryptInt res = new EncryptInt();
            res.Value = a / b.Value;
            return res;
        }
    }
}
