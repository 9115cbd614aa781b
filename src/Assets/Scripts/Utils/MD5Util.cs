/*
 * Returns the MD5 hash of a byte array as a 32-character lowercase hex string, with each of the 16
 * digest bytes formatted by "{0:x2}".
 */
using System.IO;
using System.Security.Cryptography;
using UniLinq;

namespace Selririx.Moefan.Utils
{
	public class MD5Util
	{
        /// <summary>
        /// ファイルのバイト配列を元にマスターキーを返却する。
        /// </summary>
        /// <returns>The digest.</returns>
    
        public static string digest(byte[] orgBytes) {
            MD5 md5 = MD5.Create();
            byte[] masterBytes = md5.ComputeHash(orgBytes);
    
        return string.Concat(
        (from x in masterBytes select string.Format("{0:x2}", x))
        .ToArray<string>());
        }

	}
}
