/*
 * Auto-battle toggle button. Each click flips the state, swaps the button sprite, and passes the
 * new state to onAutoChangeListener. The state starts as off.
 */
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.Battle
{
    public class BattleSystemGameAutoController : SelririxMonoBehaviour
    {
        public Image baseImage;
        public Image offImage;
        public Image onImage;

        private bool isOn;

        public event System.Action<bool> onAutoChangeListener = (b) => { };

        public void OnMouseDown()
        {
            this.isOn = !this.isOn;
            if (isOn) {
                this.SwitchOn ();
            } else {
                this.SwitchOff ();
            }
            this.onAutoChangeListener(isOn);
        }


        /// <summary>
        /// The base image keeps its own component and shows the on or off image's sprite through
        /// overrideSprite.
        /// </summary>
        private void SwitchOn ()
        {
            this.baseImage.overrideSprite = this.onImage.sprite;
        }
        
        private void SwitchOff ()
        {
            this.baseImage.overrideSprite = this.offImage.sprite;
        }
    }
}
