/*
 * Reads the pixel width and height of a PNG image from its raw bytes. PNGUtil.parse wraps the
 * bytes in a PNG, whose HeaderInfo reads two 4-byte integers at the fixed IHDR offsets 16 and 20.
 * No other part of the file is examined.
 */
using System;

namespace Selririx.Moefan.Utils.Images
{
	public class PNGUtil
	{
		public PNGUtil ()
		{
		}

		public static PNG parse(byte[] bytes) {
			return new PNG(bytes);
		}
	}

	public class PNG {
		//  IHDR: https://www.w3.org/TR/PNG/#11IHDR
		private static readonly int HeaderWidthIndex = 16;
		private static readonly int HeaderWidthLength = 4;
		private static readonly int HeaderHeightIndex = HeaderWidthIndex + HeaderWidthLength;
		private static readonly int HeaderHeightLength = 4;
	
		/// <summary>
		/// ファイルの始めに格納されているヘッダー情報
		/// </summary>
		/// <value>The header.</value>
		public HeaderInfo Header {
			get {
				return header;
			}
		}
		private HeaderInfo header;

		/// <summary>指定した位置から指定した長さのbyte配列をintに変換する。</summary>
		/// <returns>The as int.</returns>
		/// <param name="index">開始位置</param>
		/// <param name="length">byte長</param>
		private static int ReadAsInt (byte[] bytes, int index, int length) {
			// Joins each byte as two hex digits in big-endian order and parses the result, so
			// bytes 00 00 01 E0 become "000001E0", which is 480; an array shorter than index plus
			// length throws IndexOutOfRangeException.
			string value = string.Empty;
			for (int i = index; i < index + length; i++) {
				value += string.Format("{0:X2}", bytes[i]);
			}
			return Int32.Parse(value, System.Globalization.NumberStyles.HexNumber);
		}

		/// <summary>
		/// PNGファイルのデータを保持するインスタンスを生成する。
		/// </summary>
		/// <param name="bytes">Bytes.</param>
		public PNG (byte[] bytes)
		{
			this.header = new HeaderInfo(bytes);
		}

		/// <summary>
		/// ヘッダーのイメージ情報
		/// </summary>
		public class HeaderInfo {
			public int Width {
				get {
					return width;
				}
			}
			private int width;

			/// <summary>
			/// 画像の高さ
			/// </summary>
			/// <value>The height.</value>
			public int Height {
				get {
					return height;
				}
			}
			private int height;

			public HeaderInfo (byte[] bytes)
			{
				this.width = ReadAsInt(bytes, HeaderWidthIndex, HeaderWidthLength);
				this.height = ReadAsInt(bytes, HeaderHeightIndex, HeaderHeightLength);
			}

		}
	}
}
