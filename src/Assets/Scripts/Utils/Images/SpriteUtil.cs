using UnityEngine;

namespace Selririx.Moefan.Utils.Images
{
	public class SpriteUtil
	{
        public static readonly TextureFormat DefaultTextureFormat = TextureFormat.RGBA32;
        public static readonly Vector2 DefaultPivot = new Vector2(0.5f, 0.5f);      //  センター
        /// <summary>
        /// At 108, an image 108 pixels wide spans one world unit.
        /// </summary>
        public static readonly float DefaultPixcelPerUnit = 108.0f;                    //  スプライトを画面に表示する時の大きさ

        /// <summary>
        ///     Pngファイルのバイト配列から UnityEngine.Sprite というスプライトを生成する。
        /// </summary>
        /// <param name="pngBytes"></param>
        /// <returns></returns>
        public static Sprite CreateSpriteFromPngBytes(byte[] pngBytes)
        {
            // Defaults are RGBA32, a centred pivot and 108 pixels per unit, with the texture's
            // filter mode left as is.
            return CreateSpriteFromPngBytes(pngBytes, DefaultTextureFormat, DefaultPivot, DefaultPixcelPerUnit);
        }

        /// <summary>
        ///     Pngファイルのバイト配列から UnityEngine.Sprite というスプライトを生成する。
        /// </summary>
        /// <returns>The sprite from png bytes.</returns>
        /// <param name="pngBytes">Png bytes.</param>
        /// <param name="pivot">Pivot.</param>
        /// <param name="pixelPerUnit">Pixel per unit.</param>
        public static Sprite CreateSpriteFromPngBytes(byte[] pngBytes, TextureFormat textureFormat, Vector2 pivot, float pixelPerUnit)
        {
            return CreateSpriteFromPngBytes(pngBytes, textureFormat, pivot, pixelPerUnit, new None<FilterMode>());
        }

        /// <summary>
        ///     Pngファイルのバイト配列から UnityEngine.Sprite というスプライトを生成する。
        /// </summary>
        /// <returns>The sprite from png bytes.</returns>
        /// <param name="pngBytes">Png bytes.</param>
        /// <param name="pivot">Pivot.</param>
        /// <param name="pixelPerUnit">Pixel per unit.</param>
        /// <param name="overridedFilterMode">オーバーライドするテクスチャのフィルターモード</param>
        public static Sprite CreateSpriteFromPngBytes(byte[] pngBytes, TextureFormat textureFormat ,Vector2 pivot, float pixelPerUnit, Option<FilterMode> overridedFilterMode)
        {
            //  pngファイルを解析し、画像サイズを取得する。
            PNG png = PNGUtil.parse(pngBytes);
            // The size comes from the header, before decoding, so the rect can be built first and
            // matches the image.
            PNG.HeaderInfo header = png.Header;

            //  描画領域を生成する
            Rect spriteRect = new Rect(0, 0, header.Width, header.Height);

            //  Textureを生成する
            //  テクスチャアトラスに各キャラを貼ればいいのだが、現状では各キャラにTexture生成し、
            //  1キャラ1バッチみたいなことを行っておる
            Texture2D texture = new Texture2D((int)spriteRect.width, (int)spriteRect.height, textureFormat, false);
            // The filter mode is set only when an override is given. Otherwise the new texture
            // keeps its default.
            if (overridedFilterMode.IsDefined()) {
                texture.filterMode = overridedFilterMode.Get();
            }

            //  生成したTextureに、バイト配列から画像として反映してApplyする
            texture.LoadImage(pngBytes);
            // The second argument marks the texture as no longer readable, which frees the CPU
            // copy. Pixels cannot be read back afterwards, and mipmaps are not updated.
            texture.Apply(false, true);

            //  中心は画像の大きさのちょうど中心にする。
            Sprite sprite = Sprite.Create(texture, spriteRect, pivot, pixelPerUnit, 0);

            return sprite;
        }
	}
}
