/*
 * Toggles edge shadows from a scroll position on the axis chosen by horizontal. The max shadow
 * hides at or above maxThreshold, the min shadow hides at or below minThreshold, and in between
 * both show.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class ScrollShadowController : SelririxMonoBehaviour
	{
		public float minThreshold;
		public Image minShadowImage;

		public float maxThreshold;
		public Image maxShadowImage;

		public bool horizontal;

		public void OnValueChange(Vector2 value)
		{
			var v = horizontal ? value.x : value.y;
			if (v >= maxThreshold) {
				maxShadowImage.enabled = false;
			} else {
				maxShadowImage.enabled = true;
			}
			if (v <= minThreshold) {
				minShadowImage.enabled = false;
			} else {
				minShadowImage.enabled = true;
			}
        }
    }
}
