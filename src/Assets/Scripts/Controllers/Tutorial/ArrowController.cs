/*
 * Bobs an arrow image up and down without end: Start calls MoveDown, and each half-cycle tween
 * names the opposite method as its iTween completion callback, so MoveUp and MoveDown keep calling
 * each other.
 */
using Selririx.Framework;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Tutorial
{
	public class ArrowController : SelririxMonoBehaviour
	{
		private Image myImage;
		private readonly float animationLoopTime = 0.5f;
		private readonly float jumpHeightRatio = 0.1f;

		private Image MyImage
		{
			get
			{
				if (myImage == null)
				{
					myImage = GetComponent<Image>();
				}
				return myImage;
			}
		}

		void Start()
		{
			MoveDown();
		}

		public void MoveUp()
		{
			Move(jumpHeightRatio, iTween.EaseType.easeOutCubic, "MoveDown");
		}

		public void MoveDown()
		{
			Move(-1.0f * jumpHeightRatio, iTween.EaseType.easeInCubic, "MoveUp");
		}

		/// <summary>
		/// The parameter hides the field of the same name, so the signed value passed by MoveUp or
		/// MoveDown is used.
		/// </summary>
		public void Move(float jumpHeightRatio, iTween.EaseType easeType, string onCompleteName)
		{
			// The offset follows the image's height and world scale: a 100-unit-tall image at
			// scale 1 moves 10 units each way, and each half takes 0.25 s of the 0.5 s loop.
			var moveDistance = jumpHeightRatio * MyImage.rectTransform.sizeDelta.y * MyImage.transform.lossyScale.y;
			iTween.MoveAdd(gameObject,
				iTween.Hash(
					"y", moveDistance,
					"time", animationLoopTime / 2.0f,
					"easetype", easeType,
					"oncompletetarget", gameObject,
					"oncomplete", onCompleteName
				)
			);
		}
	}
}
