/*
 * Wraps any value in an Option. For non-nullable value types the null test never holds, so 0 or
 * false becomes Some.
 */
namespace Selririx.Moefan.Utils.Extensions
{
    public static class OptionExtensions
    {
        /// <summary>
        /// null なら None、それ以外は Some
        /// </summary>
        public static Option<T> ToOption<T>(this T value)
        {
            if (value == null)
            {
                return new None<T>();
            }
            return new Some<T>(value);
        }
    }
}
