/*
 * Toggles the chanting overlay. Show enables the message and then the overlay object, while Hide
 * disables both. The silhouette shows an override sprite until it is reset to the Image's own
 * sprite.
 */
using Selririx.Framework;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterSkillChantingOverlayController :
	   SelririxMonoBehaviour
	{
		public Image silhouette;
		public Image message;

		public void SetSilhouetteBaseImage(Sprite silhouette)
		{
			this.silhouette.overrideSprite = silhouette;
		}
		public void ResetSilhouetteBaseImage()
		{
			silhouette.overrideSprite = null;
		}
		public void Show()
		{
			ShowMessage();
			gameObject.SetActive(true);
		}
		public void Hide()
		{
			HideMessage();
			gameObject.SetActive(false);
		}
		public void ShowMessage()
		{
			message.gameObject.SetActive(true);
		}
		public void HideMessage()
		{
			message.gameObject.SetActive(false);
		}
	}
}
