/*
 * Implements an optional value. Option<T> declares the operations, Some<T> holds one value and
 * applies each operation to it, and None<T> holds nothing and either returns a fallback, returns
 * an empty None or throws. From a Some, Map and FlatMap call the function at once; from a None
 * they never call it. Rate stores a ratio as an int scaled by Base, so toRate(100) gives 10000 for
 * 100%, and offers rounding conversion, addition, multiplication and comparisons.
 */
using System;
using UnityEngine;

namespace Selririx.Moefan.Utils {
	// @see
	// http://codezine.jp/article/detail/9558

	public abstract class Option<T> {
		public abstract bool IsDefined();
		public abstract T Get();
		public abstract T GetOrElse(T value);
		public abstract T GetOrElse(Func<T> elser);
        /// <summary>
        /// These Wrapped overloads let a caller get an int, long, float or bool back instead of T;
        /// the fallback function's return type selects the overload.
        /// </summary>
        public abstract int GetOrElse(Func<WrappedInt> elser);
        public abstract long GetOrElse(Func<WrappedLong> elser);
        public abstract float GetOrElse(Func<WrappedFloat> elser);
        public abstract bool GetOrElse(Func<WrappedBool> elser);
		public abstract bool Exists(Predicate<T> checker);
		public abstract Option<T> Filter(Predicate<T> filter);
		public abstract void Each(Action<T> action);
		public abstract void ForEach(Action<T> action);
		public abstract Option<V> Map<V>(Func<T, V> func);
        public abstract Option<int> Map(Func<T, WrappedInt> func);
        public abstract Option<long> Map(Func<T, WrappedLong> func);
        public abstract Option<float> Map(Func<T, WrappedFloat> func);
        public abstract Option<bool> Map(Func<T, WrappedBool> func);
		public abstract Option<V> FlatMap<V>(Func<T, Option<V>> func);
        public abstract T GetOrException(Exception exception = null);
	}

	public class Some<T> : Option<T> {

		/// <summary>
		/// 値情報
		/// </summary>
		private T value;

		private Some(){

		}

		public Some(T value) {
			this.value = value;
		}

		public override bool IsDefined() {
			return true;
		}

		public override T Get() {
			return value;
		}

		public override T GetOrElse(T value) {
			return Get();
		}

		public override T GetOrElse(Func<T> elser) {
			return Get();
		}

        /// <summary>
        /// Converts the held value to text and parses it as Int32, throwing FormatException when
        /// that text is not an integer such as "42"; elser is never called.
        /// </summary>
        public override int GetOrElse(Func<WrappedInt> elser) {
            return Int32.Parse(Get().ToString());
        }

        public override long GetOrElse(Func<WrappedLong> elser) {
            return Int64.Parse(Get().ToString());
        }

        public override float GetOrElse(Func<WrappedFloat> elser) {
            return Single.Parse(Get().ToString());
        }

        public override bool GetOrElse(Func<WrappedBool> elser) {
            return Boolean.Parse(Get().ToString());
        }

		public override bool Exists(Predicate<T> checker) {
			return checker(this.Get());
		}

		public override Option<T> Filter(Predicate<T> filter) {
			// Returns this same instance when the predicate holds, otherwise a new None.
			if (filter(Get())) {
				return this;
			} else {
				return new None<T>();
			}
		}

		public override void Each(Action<T> action) {
			action(Get());
		}

		public override void ForEach(Action<T> action) {
			Each(action);
		}

		/// <summary>
		/// The result is always a Some, even when func returns null.
		/// </summary>
		public override Option<V> Map<V>(Func<T, V> func) {
			V m = func(Get());
			return new Some<V>(m);
		}

        /// <summary>
        /// Unwraps the WrappedInt result, so a null return from func throws NullReferenceException.
        /// </summary>
        public override Option<int> Map(Func<T, WrappedInt> func) {
            WrappedInt m = func(Get());
            return new Some<int>(m.Value);
        }
        
        public override Option<long> Map(Func<T, WrappedLong> func) {
            WrappedLong m = func(Get());
            return new Some<long>(m.Value);
        }
        
        public override Option<float> Map(Func<T, WrappedFloat> func) {
            WrappedFloat m = func(Get());
            return new Some<float>(m.Value);
        }
        
        public override Option<bool> Map(Func<T, WrappedBool> func) {
            WrappedBool m = func(Get());
            return new Some<bool>(m.Value);
        }

		/// <summary>
		/// Returns func's Option unchanged, so a None from func stays None.
		/// </summary>
		public override Option<V> FlatMap<V>(Func<T, Option<V>> func) {
			Option<V> m = func(Get());
			return m;
		}

        public override T GetOrException(Exception exception = null) {
            return Get();
        }

	}

	public class None<T> : Option<T> {

		public None(){
		}

		public override bool IsDefined()
		{
			return false;
		}

		public override T Get()
		{
			// Get on None always throws; check IsDefined first or use a GetOrElse overload.
			throw new InvalidOperationException();
		}

		public override T GetOrElse(T value)
		{
			return value;
		}

		/// <summary>
		/// The fallback function runs only on None.
		/// </summary>
		public override T GetOrElse(Func<T> elser)
		{
			return elser();
		}

        public override int GetOrElse(Func<WrappedInt> elser) {
            return elser().Value;
        }

        public override long GetOrElse(Func<WrappedLong> elser) {
            return elser().Value;
        }

        public override float GetOrElse(Func<WrappedFloat> elser) {
            return elser().Value;
        }

        public override bool GetOrElse(Func<WrappedBool> elser) {
            return elser().Value;
        }

		public override bool Exists(Predicate<T> checker) {
			return false;
		}

		public override Option<T> Filter(Predicate<T> filter) {
			return this;
		}

		public override void Each(Action<T> action) {
		}

		public override void ForEach(Action<T> action) {
			Each(action);
		}

		/// <summary>
		/// func is never called on None.
		/// </summary>
		public override Option<V> Map<V>(Func<T, V> func) {
			return new None<V>();
		}

        public override Option<int> Map(Func<T, WrappedInt> func) {
            return new None<int>();
        }

        public override Option<long> Map(Func<T, WrappedLong> func) {
            return new None<long>();
        }

        public override Option<float> Map(Func<T, WrappedFloat> func) {
            return new None<float>();
        }

        public override Option<bool> Map(Func<T, WrappedBool> func) {
            return new None<bool>();
        }

		public override Option<V> FlatMap<V>(Func<T, Option<V>> func) {
			return new None<V>();
		}

        public override T GetOrException(Exception exception = null) {
            if (exception != null) {
                throw exception;
            } else {
                throw new InvalidOperationException("Option is Empty");
            }
        }

	}

    /// <summary>
	/// 確率/レートの管理クラス
    /// [0, 10000] の範囲指定
    /// </summary>
	public class Rate
	{
        /// <summary>
        /// Scale of a Rate: a value equal to Base stands for a factor of 1.0.
        /// </summary>
        public readonly static int Base = 10000;

        private int value = 0;

        public int Value
        {
            get { return value; }
        }

        public Rate() : base()
        {
        }

        public Rate(int value)
        {
            this.value = value;
        }

        /// <summary>
        /// 元々 int型で扱ってた変数群は十分な範囲が取れていないらしくそれらの計算用に引数を int型にする
        /// </summary>
        public int convert(int l)
        {
            double v = l;
            double r = value;
            double b = Base;

            // Adds value/Base of l on top of l and rounds, so l 200 with value 1500 gives 200 +
            // 200*1500/10000 = 230. Math.Round sends halves to the even neighbour, and negative
            // results are clamped to 0.
            int result = (int)Math.Round(v + v * r / b);
            return Math.Max(0, result);
        }

        public int convert(long l)
        {
            // Narrows the long to int before converting.
            return convert((int)l);
        }

        /// <summary>
        /// intからレートへのキャスト
        /// ノーレートの対応策として作成
        /// </summary>
        public static Rate toRate(int v)
        {
            // Takes a percentage: toRate(15) gives a value of 1500.
            return new Rate(v * 100);
        }

        /// <summary>
        /// レートを作成する
        /// </summary>
        /// <param name="max">分母</param>
        /// <param name="current">分子</param>
        public static Rate Ratio(int max, int current)
        {
            // Float division, then rounding to the nearest unit of Base: Ratio(3, 1) gives 0.3333
            // * 10000, which is 3333. A max of 0 makes the float quotient infinite or NaN.
            var ret = (float)current / (float)max;
            return new Rate(Mathf.RoundToInt(ret * Rate.Base));
        }

        /// <summary>
        /// レートを作成する
        /// </summary>
        /// <param name="max">分母</param>
        /// <param name="current">分子</param>
        public static Rate Ratio(long max, long current)
        {
            var ret = (float)current / (float)max;
            return new Rate(Mathf.RoundToInt(ret * Rate.Base));
        }

        // 確率の算出
        public static Rate operator *(Rate a, Rate b) {
            // Multiplies as fractions of Base and truncates, so 5000 * 5000 gives 0.5 * 0.5 *
            // 10000 = 2500; a zero on either side returns 0 at once.
            if (a.value == 0 || b.value == 0) {
                return new Rate(0);
            }
            double r1 = Rate.Base;
            double av = a.value;
            double bv = b.value;
            double per1 = av / r1;
            double per2 = bv / r1;
            int ansPer = (int)((per1 * per2) * r1);
            return new Rate(ansPer);
        }

        public static Rate operator +(Rate a, Rate b) {
            // Adds the scaled values directly, with no clamp at 0 or Base.
            return new Rate(a.value + b.value);
        }

        public static bool operator >(Rate a, Rate b) {
            return a.value > b.value;
        }

        public static bool operator <(Rate a, Rate b) {
            return a.value < b.value;
        }

        public static bool operator >=(Rate a, Rate b) {
            return a.value >= b.value;
        }

        public static bool operator <=(Rate a, Rate b) {
            return a.value <= b.value;
        }
    }
}
