/*
 * Plays an attack pose burst. Enlarge shows the given sprite, then, over 0.4 seconds, raises the
 * object, scales it to 1.6 and fades it to transparent. It then hides the object and clears the
 * override sprite.
 */
using Selririx.Framework;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	[RequireComponent(typeof(RectTransform))]
	public class PlayerMonsterAttackPoseController : SelririxMonoBehaviour
	{
		private Image image;
		private readonly float EnlargingTime = 0.4f;

		private readonly float EnlargingScale = 1.6f;
		void Awake()
		{
			image = GetComponent<Image>();
		}
		public IEnumerator Enlarge(Sprite sprite)
		{
			image.overrideSprite = sprite;
			gameObject.SetActive(true);

			var moveAndScaleEaseType = iTween.EaseType.easeOutQuint;
			// Rises by half the added height, e.g. height 100 at scale 1 rises 30 while growing to
			// 160; with a centered pivot the bottom edge stays put.
			iTween.MoveAdd(gameObject, iTween.Hash("y", rectTransform.sizeDelta.y * rectTransform.lossyScale.y * (EnlargingScale - 1.0f) / 2, "time", EnlargingTime, "easetype", moveAndScaleEaseType));

			iTween.ScaleTo(gameObject, iTween.Hash("x", EnlargingScale, "y", EnlargingScale, "time", EnlargingTime, "easetype", moveAndScaleEaseType));

			// easeInQuad keeps the pose mostly opaque early and fades fastest near the end.
			iTween.FadeTo(gameObject, iTween.Hash("alpha", 0.0f, "time", EnlargingTime, "easetype", iTween.EaseType.easeInQuad));
			yield return new WaitForSeconds(EnlargingTime);
			gameObject.SetActive(false);
			image.overrideSprite = null;
		}
	}
}
