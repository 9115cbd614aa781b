/*
 * Base for overlay windows. It keeps a shared background Image visible while any initialized
 * window is open and holds one Swiper lock per open window.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Views.Swipe;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class OverlayWindowContentController : Selririx.Framework.SelririxMonoBehaviour
    {
        private Image backgroundImage;
        private bool isInitialized = false;

        /// <summary>
        /// Shared by all overlay windows. With two open it is 2; closing one leaves 1 and the
        /// background on, and closing the second reaches 0 and hides it.
        /// </summary>
        private static int BackgroundImageRockCount = 0;

        public void Initialize(Image backgroundImage)
        {
            this.isInitialized = true;
            this.backgroundImage = backgroundImage;
            Swiper.AddRock();
            this.BackgroundOn();
        }

        protected void BackgroundOn()
        {
            BackgroundImageRockCount++;
            if (BackgroundImageRockCount >= 1)
            {
                this.backgroundImage.enabled = true;
            }
        }

        protected void BackgroundOff()
        {
            BackgroundImageRockCount--;
            if (BackgroundImageRockCount <= 0)
            {
                this.backgroundImage.enabled = false;
            }
        }

        public void Close()
        {
            // Only windows that went through Initialize undo the swipe lock and the counter, so
            // closing an uninitialized window leaves both untouched.
            if (this.isInitialized)
            {
                Swiper.RemoveRock();
                this.BackgroundOff();
            }

            // Unity's overloaded comparison treats an already destroyed component as null, and
            // Destroy is skipped in that case.
            if (this != null)
            {
                Destroy(this.gameObject);
            }
        }
    }
}
