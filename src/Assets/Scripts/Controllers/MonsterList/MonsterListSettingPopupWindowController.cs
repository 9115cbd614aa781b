/*
 * Sets up the settings popup at Start. The lock image is shown exactly when oshiMusuButton is not
 * interactable, checked only once at that moment. Both toggle buttons share one handler that plays
 * a positive sound effect when switched on and a negative one when switched off.
 */
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Views.UI;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class MonsterListSettingPopupWindowController : SelririxMonoBehaviour
	{
		public ImageTurnedButton oshiMusuImageTurnedButton;
		public ImageTurnedButton protectedImageTurnedButton;
		public Button oshiMusuButton;
		public Image oshiMusuButtonLocked;

		private void Start()
		{
			oshiMusuButtonLocked.enabled = !oshiMusuButton.interactable;
			
			//スイッチの ON / OFF によって SE を変える
            System.Action<bool> playSE = on => {
                if (on) {
                    AudioManager.PlayForSE(SEKey.CommonPositiveTap);
                } else {
                    AudioManager.PlayForSE(SEKey.CommonNegativeTap);
                }
            };
			oshiMusuImageTurnedButton.onToggle += playSE;
			protectedImageTurnedButton.onToggle += playSE;
		}
	}
}
