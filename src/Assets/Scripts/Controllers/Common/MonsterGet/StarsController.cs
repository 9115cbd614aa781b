/*
 * Shows a row of star images for a rarity value. Initialize hides every star, gives each one its
 * own copy of starMaterial, makes it transparent and picks one sprite for the rarity. Render then
 * reveals the first rarity stars one at a time in a coroutine. Initialize must run before Render,
 * because Render reads the stored rarity.
 */
using System.Collections.Generic;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Common.MonsterGet
{
	public class StartsController : SelririxMonoBehaviour {
		
		/* field */
		
		public Sprite normalSprite;
		
		public Sprite rareSprite;
		
		public Sprite superRareSprite;
		
		public Material starMaterial;
		
		public Image[] starImages;
		
		public GameObject flashPrefab;
		
		private int rarity;
		
		/* method */
		
		public void Initialize(int rarity) {
			this.rarity = rarity;
			Sprite sprite = SelectStarSprite(rarity);
			Color color = Color.white;
			color.a = 0f;
			foreach (Image starImage in starImages) {
				starImage.enabled = false;
				// Each image gets a new material instance, so changes to one star's material do
				// not reach the others or the shared starMaterial.
				starImage.material = new Material(starMaterial);
				starImage.color = color;
				starImage.sprite = sprite;
			}
		}
		
		public void Render(System.Action callback = null) {
			StartCoroutine(RenderAnimation(callback));
		}
		
		private IEnumerator RenderAnimation (System.Action callback) {
			// Stars 1..rarity map to indices 0..rarity-1, shown 0.3 s apart; rarity 3 lights three
			// stars over about 0.9 s before the callback runs. rarity must not exceed
			// starImages.Length.
			for (int i = 1; i <= rarity; i++) {
				Image starImage = starImages[i - 1];
				starImage.enabled = true;
				BasicTweenPlayer tweenPlayer = starImage.GetComponent<BasicTweenPlayer>();
				// The sound effect is played through the fade-in tween's callback, once per star.
				tweenPlayer.Play("FadeIn", () => {
					AudioManager.PlayForSE(SEKey.GachaSE6);
				});
				GameObject flashObj = Instantiate<GameObject>(flashPrefab);
				starImage.gameObject.AppendChild(flashObj, false);
				yield return new WaitForSeconds(0.3f);
			}
			if (callback != null) {
				callback();
			}
		}

		
		/// <summary>
		/// Rarity 5 and above uses the super rare sprite, 3 to 4 the rare one, and anything lower,
		/// including 0 or negative values, the normal one.
		/// </summary>
		private Sprite SelectStarSprite(int rarity) {
			if (rarity > 4) {
				return superRareSprite;
			}
			if (rarity > 2) {
				return rareSprite;
			}
			return normalSprite;
		}
	}
}
