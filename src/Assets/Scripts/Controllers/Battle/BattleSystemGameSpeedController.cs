/*
 * Game-speed button. Clicks cycle the speed Normal → Fast → Faaaaaaaaaast → Normal, and a click
 * while paused keeps it paused. Every change sends the enum's integer value to
 * TimeManager.Accelerate and updates the button sprite. OnGamePause and OnGameResume use the last
 * non-pause speed so the earlier speed comes back after a pause.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleSystemGameSpeedController : SelririxMonoBehaviour
    {
        public Image baseImage;
        public Image fastImage;
        public Image moreFastImage;

        /// <summary>
        /// The integer values are passed straight to TimeManager.Accelerate, so Pause sends 0 and
        /// the fastest speed sends 3.
        /// </summary>
        private enum GameSpeed
        {
            Pause = 0,
            Normal = 1,
            Fast = 2,
            Faaaaaaaaaast = 3
        }
        
        /// <summary>
        /// Holds the last speed before a change made from a non-paused state. Until the first
        /// change it is the enum default, Pause.
        /// </summary>
        private GameSpeed before;
        private GameSpeed speed = GameSpeed.Normal;

        public void OnMouseDown()
        {
            switch (this.speed) {
            case GameSpeed.Normal :
                ChangeSpeed(GameSpeed.Fast);
                break;
            case GameSpeed.Fast :
                ChangeSpeed(GameSpeed.Faaaaaaaaaast);
                break;
            case GameSpeed.Faaaaaaaaaast :
                ChangeSpeed(GameSpeed.Normal);
                break;
            // A click while paused re-applies Pause. Since the current speed is Pause, before is
            // left unchanged and resume still works.
            case GameSpeed.Pause :
                ChangeSpeed(GameSpeed.Pause);
                    break;
            }
        }

        public void OnGamePause()
        {
            this.ChangeSpeed(GameSpeed.Pause);
        }

        public void OnGameResume()
        {
            this.ChangeSpeed (this.before);
        }

        private void ChangeSpeed(GameSpeed current)
        {
            // Skipping the save while paused keeps before from becoming Pause. For example, Fast,
            // then pause, sets before to Fast. Resuming applies Fast and leaves before as Fast,
            // because speed was Pause at that point.
            if (this.speed != GameSpeed.Pause)
            {
                this.before = this.speed;
            }
            this.speed = current;

            SceneSelririxMonoBehaviour<TimeManager>.Instance.Accelerate((int)this.speed);

            switch (this.speed) {
            case GameSpeed.Normal :
                ChangeImage(null);
                break;
            case GameSpeed.Fast :
                ChangeImage(this.fastImage);
                break;
            case GameSpeed.Faaaaaaaaaast :
                ChangeImage(this.moreFastImage);
                break;
            case GameSpeed.Pause :
                ChangeImage(null);
                break;
            }
        }

        public void ResetSpeed()
        {
            ChangeSpeed (GameSpeed.Normal);
        }

        private void ChangeImage(Image changeImage)
        {
            // Normal and Pause clear the override so the button shows its default sprite, whatever
            // image was passed in.
            if (changeImage == null || this.speed == GameSpeed.Normal || this.speed == GameSpeed.Pause)
            {
                this.baseImage.overrideSprite = null;
            }
            else
            {
                this.baseImage.overrideSprite = changeImage.sprite;
            }
        }
    }
}
