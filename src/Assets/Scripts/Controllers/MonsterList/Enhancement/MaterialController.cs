/*
 * Drives one material icon in the enhancement sequence. Initialize shows the monster's icon.
 * MaterialIn spawns a flash effect, swaps to the second image, plays a sound and runs the
 * MaterialIn tween, after which the effect is destroyed, both images are hidden and the optional
 * callback runs.
 */
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
	public class MaterialController : SelririxMonoBehaviour
	{
		public GameObject flashPrefab;
		
		public Image monsterIconImage;
		public Image startIconImage;
		
		private BasicTweenPlayer tweenPlayer;

		/// <summary>
		/// Starts hidden. For an active prefab Awake runs during Instantiate, before Initialize can
		/// show the icon.
		/// </summary>
		private void Awake()
		{
			tweenPlayer = GetComponent<BasicTweenPlayer>();
			
			SetHidden();
		}

		public void Initialize(Monster monster)
		{
			monsterIconImage.enabled = true;
			monsterIconImage.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(monster.GetBattleImageId());
		}

		public void SetHidden()
		{
			monsterIconImage.enabled = false;
			startIconImage.enabled = false;
		}
		
		public void MaterialIn(Action callback = null)
		{
			StartCoroutine(RenderAnimation(callback));
		}

		private IEnumerator RenderAnimation(Action callback)
		{
			GameObject effect = Instantiate(flashPrefab, this.transform.position, this.transform.rotation) as GameObject;
			
			// The two short waits stagger the swap to the second image and the sound after the
			// flash appears.
			yield return new WaitForSeconds(0.2f);
			monsterIconImage.enabled = false;
			startIconImage.enabled = true;
			yield return new WaitForSeconds(0.1f);

			AudioManager.PlayForSE(SEKey.BattlePlayerNormalAttack);
			
			tweenPlayer.Play("MaterialIn", delegate() {
				Destroy(effect);
				SetHidden();
				if(callback != null){
					callback();
				}
			});
		}
		
	}
}
