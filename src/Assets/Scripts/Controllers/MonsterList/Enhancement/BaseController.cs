/*
 * Shows the base monster's icon on the enhancement screen and spawns effect prefabs as children of
 * this object. Initialize sets the icon, and each effect method creates one new instance per call.
 */
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using Object = UnityEngine.Object;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
	public class BaseController : Framework.SelririxMonoBehaviour
	{
		public GameObject smallFlashPrefab; // Instantiate元
		public GameObject largeFlashPrefab; // Instantiate元
		public GameObject haloPrefab; // Instantiate元

		public Image baseIconImage;

		private void Awake ()
		{
		}

		// 初期化
		public void Initialize(Monster monster)
		{
			// ベース画像を更新
			baseIconImage.enabled = true;
			// The icon is looked up with the monster's battle image id and the image is
			// re-enabled, so a previously hidden image shows again.
			baseIconImage.sprite = MonsterResourceManager.Instance.ReadIconImage(monster.GetBattleImageId());
		}

		// 強化時のエフェクト演出（小規模）
		public void EffectSmallFlash()
		{
			GameObject effect = Object.Instantiate(smallFlashPrefab);
			gameObject.AppendChild(effect);
		}

		// 強化時のエフェクト演出（大規模）
		public void EffectLargeFlash()
		{
			GameObject effect = Object.Instantiate(largeFlashPrefab);
			gameObject.AppendChild(effect);
		}

		// 強化時のエフェクト演出（光環）
		public void EffectHalo()
		{
			// Unlike the flash effects, the halo is spawned at this object's position and
			// rotation, and true is passed when it is appended as a child.
			GameObject effect = Object.Instantiate(haloPrefab, transform.position, transform.rotation) as GameObject;
			gameObject.AppendChild(effect, true);
		}
	}
}
