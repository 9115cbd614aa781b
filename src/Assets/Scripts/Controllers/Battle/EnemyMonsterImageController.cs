/*
 * Drives the enemy monster image during battle: its sprite and layout, an idle up-and-down bob,
 * and the coroutine effects for attacking, taking damage, stun and death. Initialize must run
 * first, because it stores the monster and the tween player that DoEncountEffect uses. The fade-in
 * then calls Appear, which starts the bob. The effects share defaultPosition, which the bob
 * records, and two flags. isStop pauses the bob while a shake runs, and canMove ends the bob loop.
 * The effects move the image with iTween, and Show, Hide and the effects stop it with iTween.Stop.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// 敵モンスター画像コントローラー
	/// </summary>
	public class EnemyMonsterImageController : SelririxMonoBehaviour
	{
		/// <summary>
		/// 敵側レンダリングマテリアルのソース
		/// </summary>
		public Material enemyRenderMaterialSource;

		/// <summary>
		/// 敵のバトルモンスター
		/// </summary>
		private EnemyBattleMonster enemyMonster;

		/// <summary>
		/// defaultのポジション
		/// </summary>
		private Vector3 defaultPosition;

		/// <summary>
		/// オリジン色
		/// </summary>
		private Color originColor;

		/// <summary>
		/// 動けるかどうか
		/// </summary>
		private bool canMove = false;

		/// <summary>
		/// 動きを止めるかどうか
		/// </summary>
		private bool isStop = false;

		/// <summary>
		/// Set in Initialize and used by DoEncountEffect to play the "FadeIn" animation.
		/// </summary>
		private BasicTweenPlayer tweenPlayer;

		private void Start()
		{
			this.canMove = true;
		}

		/// <summary>
		/// 敵モンスター画像コントローラーの初期化
		/// </summary>
		/// <param name="enemyMonster">敵モンスター</param>
		public void Initialize(EnemyBattleMonster enemyMonster)
		{
			this.enemyMonster = enemyMonster;
			// Only the monster's battle image id is used to choose the sprite and the layout.
			this.SetMainVisualImage(enemyMonster.Param.Monster);

			this.isStop = false;
			this.tweenPlayer = this.GetComponent<BasicTweenPlayer>();
		}

		/// <summary>
		/// メインビジュアルの画像を設定
		/// </summary>
		/// <param name="monster">モンスター</param>
		private void SetMainVisualImage(Monster monster)
		{
			long battleImageId = monster.GetBattleImageId();
			Sprite battleSprite = MonsterResourceManager.Instance.ReadBattleImage(battleImageId);
			Option<MonsterPositionRect> option = BattleResourceManager.Instance
				.LoadMonsterPosition(battleImageId).BattlePoseOption();
			RectTransform rectTransform = this.GetComponent<RectTransform>();
			Image image = this.GetComponent<Image>();

			// When a battle pose rect exists, it sets the size and the centered position, and
			// aspect preservation is turned off so the rect is filled exactly. Otherwise only the
			// width follows the sprite, and the height and position stay as they are.
			if (option.IsDefined())
			{
				MonsterPositionRect rect = option.Get();
				rectTransform.pivot = new Vector2(0.5f, 0.5f);
				rectTransform.sizeDelta = rect.Size();
				rectTransform.localPosition = rect.MiddleCenter();
				image.preserveAspect = false;
			}
			else
			{
				rectTransform.sizeDelta = new Vector2(battleSprite.rect.width, rectTransform.sizeDelta.y);
			}

			image.sprite = battleSprite;
			// Each image gets its own copy of the material, so changes made through one enemy's
			// material do not reach the shared source or the other enemies.
			image.material = new Material(this.enemyRenderMaterialSource);
		}

		/// <summary>
		/// 上下に動かす
		/// </summary>
		/// <returns>処理</returns>
		private IEnumerator Move()
		{
			// The position at the first frame of the bob becomes the point that Show, Hide and the
			// effects return to. Bosses record it but do not bob.
			this.defaultPosition = transform.position;
			if (this.enemyMonster.isBossEnemy)
			{
				yield break;
			}

			Image image = this.GetComponent<Image>();
			Vector2 size = GetWorldSize();
			// The speed is vy world units per second, and the range runs from the start y down to
			// 2·vy below it. For example, a world height of 300 gives vy 3: the image moves 6
			// units down and back at 3 units per second, about 4 s per cycle.
			float vy = size.y / 100;

			float maxY = defaultPosition.y;
			float minY = defaultPosition.y - (vy + vy);
			bool isInverse = false;
			while (image.enabled && canMove)
			{
				// At the start y equals maxY, so the first frames move downward.
				if (maxY <= this.transform.position.y)
				{
					isInverse = true;
				}
				else if (minY >= this.transform.position.y)
				{
					isInverse = false;
				}

				// While a damage or stun shake holds isStop, the loop keeps running but leaves the
				// position to iTween.
				if (this.isStop == false)
				{
					if (isInverse)
					{
						transform.position = new Vector3(defaultPosition.x, transform.position.y - (vy * Time.deltaTime), defaultPosition.z);
					}
					else
					{
						transform.position = new Vector3(defaultPosition.x, transform.position.y + (vy * Time.deltaTime), defaultPosition.z);
					}
				}
				yield return new WaitForEndOfFrame();
			}
		}

		/// <summary>
		/// 表示する
		/// </summary>
		public void Show()
		{
			iTween.Stop(gameObject);

			Image image = GetComponent<Image>();
			image.enabled = true;
			// Vector3.zero means the bob has never recorded a position, so in that case the image
			// is left where it is.
			if (defaultPosition != Vector3.zero)
			{
				this.transform.position = this.defaultPosition;
			}
			image.color = Color.white;
			this.canMove = true;
		}

		/// <summary>
		/// 表示を捨てる
		/// </summary>
		public void Hide()
		{
			Image image = GetComponent<Image>();
			image.color = Color.white;
			image.enabled = false;
			if (defaultPosition != Vector3.zero)
			{
				this.transform.position = this.defaultPosition;
			}
			iTween.Stop(gameObject);
			this.canMove = false;
		}

		/// <summary>
		/// 出現演出
		/// </summary>
		public void DoEncountEffect(System.Action callback = null)
		{
			// The callback runs right after the fade-in starts, not when it finishes. Appear and
			// the bob start only when the fade-in completes.
			this.tweenPlayer.Play("FadeIn",
				() =>
				{
					this.Appear();
				});
			if(callback != null)
			{
				callback();
			}
		}

		public void Appear()
		{
			StartCoroutine(Move());

		}

		/// <summary>
		/// 攻撃側の演出
		/// </summary>
		/// <returns>表示順</returns>
		/// <param name="changeSecond">変化秒数</param>
		public IEnumerator DoAttackEffect(float changeSecond)
		{
			// For example, changeSecond 1.2 gives 0.3 s of scale-up, 0.1 s to gray, 0.1 s back,
			// and 0.7 s of scale-down. The coroutine returns after 0.4 s, and the remaining tweens
			// keep running afterwards.
			Image image = GetComponent<Image>();
			Color defaultColor = image.color;

// 演出の全体時間、拡大する時間、色が変わる時間、色が戻る時間、スケールが戻る時間
			float allChangeSecond = changeSecond;
			float scaleUpSecond = allChangeSecond / 4;
			float colorChangeSecond = scaleUpSecond / 3;
			float colorDefaultSecond = scaleUpSecond / 3;
			float defaultChangeSecond = allChangeSecond - scaleUpSecond - colorChangeSecond - colorDefaultSecond;

			float scaleUpMax = 1.3f;
			Color changedColor = Color.gray;

			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(scaleUpMax, scaleUpMax, 1), "includechildren", false, "time", scaleUpSecond));

			yield return new WaitForSeconds(scaleUpSecond);

			iTween.ColorTo(gameObject, iTween.Hash("color", changedColor, "includechildren", false, "time", colorChangeSecond));

			yield return new WaitForSeconds(colorChangeSecond);

			iTween.ColorTo(gameObject, iTween.Hash("color", defaultColor, "includechildren", false, "time", colorDefaultSecond));

			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(1f, 1f, 1), "includechildren", false, "time", defaultChangeSecond));

			// The color is set to white directly while the tween back to defaultColor has only
			// just started.
			image.color = Color.white;
		}

		/// <summary>
		/// ダメージ演出
		/// </summary>
		/// <returns>ダメージ演出</returns>
		/// <param name="changeSecond">変化秒数</param>
		/// <param name="isCritical">クリティカルか</param>
		public IEnumerator DoDamagedEffect(float changeSecond, bool isCritical)
		{
			Image image = GetComponent<Image>();

			// Pauses the bob, so the shake and the bob do not both move the image.
			this.isStop = true;
			// The shake amplitude comes from the sprite's bounds in world units. A critical hit
			// doubles both the amplitude and the shake time, from changeSecond/2 to changeSecond.
			Vector3 size = image.sprite.bounds.size;
			float vx = size.x / 30;
			float vy = size.y / 30;
			float vt = changeSecond / 2;

			if (isCritical)
			{
				vx *= 2;
				vy *= 2;
				vt *= 2;
			}

			iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(vx, vy, 0), "includechildren", false, "time", vt));
			this.originColor = image.color;
			if (isCritical)
			{
				int flashCount = 2;
				// The ping-pong red flash has a period of changeSecond, and iTween.Stop after the
				// wait cuts it off.
				iTween.ColorTo(gameObject, iTween.Hash("color", Color.red, "looptype", iTween.LoopType.pingPong, "time", (changeSecond / flashCount) * 2));
			}

			yield return new WaitForSeconds(changeSecond);

			// After the wait, every tween is stopped, the color and the bob position are restored,
			// and the bob resumes.
			iTween.Stop(gameObject);
			image.color = Color.white;
			transform.position = this.defaultPosition;
			this.isStop = false;
		}

		/// <summary>
		/// 気絶時の演出
		/// </summary>
		/// <returns>気絶時の演出</returns>
		/// <param name="changeSecond">変化秒数</param>
		public IEnumerator DoStunEffect(float changeSecond)
		{
			Image image = GetComponent<Image>();

			this.isStop = true;
			Vector3 size = image.sprite.bounds.size;
			float vx = size.x / 30;
			float vt = changeSecond;

			// The shake is horizontal only and lasts the full changeSecond.
			iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(vx, 0, 0), "includechildren", false, "time", vt));

			yield return new WaitForSeconds(changeSecond);

			iTween.Stop(gameObject);
			transform.position = this.defaultPosition;
			this.isStop = false;
		}

		/// <summary>
		/// 死ぬ時の演出
		/// </summary>
		/// <returns>死ぬ時の演出</returns>
		/// <param name="changeSecond">変化秒数</param>
		public IEnumerator DoDiedEffect(float changeSecond)
		{
			Image image = GetComponent<Image>();

			float waitSecond = changeSecond / 4;
			float restSecond = changeSecond - waitSecond;
			// Clearing canMove ends the bob loop on its next frame. Waiting one frame lets the
			// stop take effect before new tweens start.
			this.canMove = false;
			iTween.Stop(gameObject);
			yield return new WaitForEndOfFrame();

			iTween.ColorTo(gameObject, iTween.Hash("color", new Color(255, 0, 255), "includechildren", false, "time", waitSecond));
			yield return new WaitForSeconds(waitSecond);

			// Each stage takes half of the time left. For example, changeSecond 2 gives a 0.5 s
			// wait, then stages of 0.75, 0.375 and 0.1875 s, chained with delays. The coroutine
			// still waits the whole 1.5 s.
			float scalaSecond1 = restSecond / 2;
			float scalaSecond2 = (restSecond - scalaSecond1) / 2;
			float scalaSecond3 = (restSecond - scalaSecond1 - scalaSecond2) / 2;
			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0f, 0.5f, 1f), "includechildren", false, "time", scalaSecond1));
			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0f, image.sprite.bounds.size.y / 10, 0), "includechildren", false, "delay", scalaSecond1, "time", scalaSecond2));
			iTween.ScaleTo(gameObject, iTween.Hash("scale", new Vector3(0f, 0f, 1f), "includechildren", false, "delay", scalaSecond1 + scalaSecond2, "time", scalaSecond3));
			iTween.MoveTo(gameObject, iTween.Hash("amount", new Vector3(0f, 0f, 0), "includechildren", false, "delay", scalaSecond1 + scalaSecond2, "time", scalaSecond3));

			yield return new WaitForSeconds(restSecond);
		}

		/// <summary>
		/// Undoes the scale and color that the death effect leaves behind, so the same image can be
		/// shown again.
		/// </summary>
		public void ResetDiedEffect()
		{
			gameObject.transform.localScale = Vector3.one;
			gameObject.GetComponent<Image>().color = Color.white;
		}
	}
}
