namespace Selririx.Moefan.Utils.Extensions
{
    public static class ObjectExtensions
    {
        /// <summary>
        /// null なら None、そうでなければ Some にする
        /// </summary>
        public static Option<T> ToOption<T>(this T value)
            where T : class
        {
            if (value == null)
            {
                return new None<T>();
            }
            return new Some<T>(value);
        }
    }
}
