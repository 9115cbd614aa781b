/*
 * Cycles the sprites of the sibling Image, showing each for animationSeconds. After the last one
 * it pauses delaySeconds, blanking the image during the pause unless isKeepLastSprite is set, and
 * repeats forever.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Views
{
    [RequireComponent(typeof(Image))]
    public class AutoSpriteAnimation : SelririxMonoBehaviour
    {
        public Sprite[] sprites;
        public float animationSeconds;
        public float delaySeconds;
        public bool isKeepLastSprite;
        private int count = 0;

        IEnumerator Start()
        {
            Image image = GetComponent<Image>();

            while (true)
            {
                // sprites must hold at least one element; count indexes the next sprite and wraps
                // to 0 after the last.
                Sprite sprite = sprites[count++];
                image.overrideSprite = sprite;
                yield return new WaitForSeconds(animationSeconds);
                
                if (count >= sprites.Length)
                {
                    count = 0;
                    // Hiding sets the colour to clear, and the saved colour is restored after the
                    // pause.
                    Color originColor = image.color;
                    
                    if (!isKeepLastSprite)
                    {
                        image.color = Color.clear;
                    }

                    yield return new WaitForSeconds(delaySeconds);
                    image.color = originColor;
                }
            }
        }
    }
}
