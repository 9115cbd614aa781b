/*
 * Wraps the monster portrait Image. Initialize sets the base sprite and resets the tint to white.
 * ChangeMonsterIcon and ResetMonsterIcon set and clear an override sprite without touching the
 * base. GetCurrentSprite returns whichever sprite is showing. The other members toggle visibility
 * and read or set the rect size.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Models.Battle;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterMugShotController : SelririxMonoBehaviour
	{
		public Image image;
		MaskedImageController maskedImageController;

		public void Initialize(BattleMonster monster, Sprite icon)
		{
			image.sprite = icon;
			image.color = Color.white;
		}

		public Sprite GetNormalSprite()
		{
			return image.sprite;
		}

		public Sprite GetCurrentSprite()
		{
			// The override wins when set, otherwise the base sprite from Initialize is returned.
			return image.overrideSprite != null ? image.overrideSprite : image.sprite;
		}

		/// <summary>
		/// Swaps the sprite at once, then yields one frame so callers can chain it in a coroutine.
		/// </summary>
		public IEnumerator ChangeMonsterIcon(Sprite icon)
		{
			image.overrideSprite = icon;
			yield return null;
		}
		public IEnumerator ResetMonsterIcon()
		{
			image.overrideSprite = null;
			yield return null;
		}

		public void Disappear()
		{
			image.gameObject.SetActive(false);
		}

		public void Appear()
		{
			image.gameObject.SetActive(true);
		}

		public void SetSize(Vector2 size)
		{
			rectTransform.sizeDelta = size;
		}

		public Vector2 GetSize()
		{
			return rectTransform.sizeDelta;
		}
	}
}
