/*
 * String shortcuts for formatting, UTF-8 encoding, hashing and null or empty tests.
 */
namespace Selririx.Moefan.Utils.Extensions
{
    using System.Text;

    public static class StringExtensions
    {
        /// <summary>
        /// string.Format を書式文字列から呼ぶ
        /// </summary>
        public static string Formats(this string format, params object[] args)
        {
            // string.Format throws FormatException when a placeholder refers to a missing
            // argument, for example "{1}" with only one argument.
            return string.Format(format, args);
        }

        /// <summary>
        /// UTF-8 バイト列の MD5 を16進文字列で返す
        /// </summary>
        public static string ToMD5HexDigest(this string value)
        {
            // Hashes the same UTF-8 bytes that ToBytes returns.
            return MD5Util.digest(Encoding.UTF8.GetBytes(value));
        }

        /// <summary>
        /// UTF-8 のバイト列
        /// </summary>
        public static byte[] ToBytes(this string value)
        {
            return Encoding.UTF8.GetBytes(value);
        }

        public static bool IsEmpty(this string value)
        {
            // Identical to IsNullOrEmpty, so a null string counts as empty here.
            return string.IsNullOrEmpty(value);
        }

        public static bool IsNullOrEmpty(this string value)
        {
            return string.IsNullOrEmpty(value);
        }

        public static bool IsDefined(this string value)
        {
            // Only null counts as undefined; an empty string gives true here, unlike the two
            // checks above.
            return value != null;
        }
    }
}
