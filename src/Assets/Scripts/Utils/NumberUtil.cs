/*
 * Extension methods that format an int or long with thousands separators by passing the "{0:#,0}"
 * pattern and the number to the Formats extension.
 */
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Utils {
    /// <summary>
    /// 数値に対するフォーマットを提供する
    /// </summary>
    public static class NumberUtil {
        public static readonly string WithCommaFormat = "{0:#,0}";

        public static string ToStringWithComma(this long num) {
            return WithCommaFormat.Formats(num);
        }

        public static string ToStringWithComma(this int num) {
            return WithCommaFormat.Formats(num);
        }

    }
}
