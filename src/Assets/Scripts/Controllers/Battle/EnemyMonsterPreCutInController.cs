/*
 * Shows a one-time cut-in of an enemy monster: it loads the monster's battle sprite, places and
 * crops it with the "Short" position rect, and plays the tween on this object. When the tween
 * ends, the object destroys itself, so each cut-in needs a new instance.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// 敵モンスター事前演出コントローラー
	/// </summary>
	public class EnemyMonsterPreCutInController : SelririxMonoBehaviour
	{
		/// <summary>
		/// 立ち絵のディスプレイ
		/// </summary>
		public Image cutInMainVisualImage;

		/// <summary>
		/// メインビジュアル設定
		/// </summary>
		/// <param name="image">メインビジュアル用画像</param>
		/// <param name="imageCropMiddleCenter">画像クロップ座標（Left Center）</param>
		/// <param name="imageCropSize">画像クロップサイズ</param>
		private void SetMainVisual(Sprite image, Vector2 imageCropMiddleCenter, Vector2 imageCropSize)
		{
			cutInMainVisualImage.overrideSprite = image;
			SetCrop(cutInMainVisualImage, imageCropMiddleCenter, imageCropSize);
		}

		/// <summary>
		///　スプライトの外周切り取り位置と切り取りサイズ設定
		/// </summary>
		/// <param name="image">画像</param>
		/// <param name="imageCropMiddleCenter">画像クロップ座標（Left Center）</param>
		/// <param name="imageCropSize">画像クロップサイズ</param>
		private void SetCrop(Image image, Vector2 imageCropMiddleCenter, Vector2 imageCropSize)
		{
			// The crop is the image rect's size, and the rect's middle-center is used as the
			// anchored position.
			image.rectTransform.sizeDelta = imageCropSize;
			image.GetComponent<RectTransform>().anchoredPosition = imageCropMiddleCenter;
		}

		/// <summary>
		/// 演出
		/// </summary>
		/// <param name="existentMonster">存在するモンスター</param>
		public void DoCutIn(BattleMonster existentMonster)
		{
			long battleImageId = existentMonster.Param.Monster.GetBattleImageId();
			Sprite battleSprite = MonsterResourceManager.Instance.ReadBattleImage(battleImageId);
			MonsterPosition pos = BattleResourceManager.Instance.LoadMonsterPosition(battleImageId);
			MonsterPositionRect rect = pos.Short();

			SetMainVisual(
				battleSprite,
				rect.MiddleCenter(),
				rect.Size());

			// 演出再生
			GetComponent<Views.Tween.Player.Impl.BasicTweenPlayer>().Play(() =>
			{
				// Destroying the object on completion makes DoCutIn a one-shot call.
				Destroy(gameObject);
			});
		}
	}
}
