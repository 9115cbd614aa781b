/*
 * Shows a target marker on an enemy while it is selected. An outer ring rotates each frame, and an
 * inner mark shrinks and fades in on a loop. SetSelection and RemoveSelection set IsSelected, show
 * or hide both images, and start or stop the animation. isAnimating guards against starting the
 * animation twice or stopping it when it is not running. Activate re-applies the stored selection
 * after the object is re-enabled.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// 敵モンスター用ターゲット表示コントローラー
	/// </summary>
	public class EnemyMonsterTargetController : SelririxMonoBehaviour
	{
		/// <summary>
		/// アニメーションをしているか
		/// </summary>
		private bool isAnimating;

		/// <summary>
		/// 外側の回る時間（秒）
		/// </summary>
		private readonly float outerRotatedTime = 3.0f;

		/// <summary>
		/// 内側がスケールする時間（秒）
		/// </summary>
		private readonly float innerScaledTime = 1.0f;

		/// <summary>
		/// 内側の拡大率
		/// </summary>
		private readonly Vector3 innerScaledSize = new Vector3(2.4f, 2.4f, 1f);

		/// <summary>
		/// 外側のゲームオブジェクト
		/// </summary>
		public Image outer;

		/// <summary>
		/// 内側のゲームオブジェクト
		/// </summary>
		public Image inner;

		/// <summary>
		/// MonoBehaviour
		/// </summary>
		private void Start()
		{
			IsSelected = false;
		}

		/// <summary>
		/// MonoBehaviour
		/// </summary>
		private void Update()
		{
			if (isAnimating)
			{
				// 360 / 3 gives 120 degrees per second, one turn every 3 s, scaled by
				// TimeManager's delta time.
				float speed = 360f / outerRotatedTime;
				outer.transform.Rotate(Vector3.forward * speed * TimeManager.Instance.DeltaTime);
			}
		}

		/// <summary>
		/// 選択状態かどうか
		/// </summary>
		public bool IsSelected
		{
			get;
			private set;
		}

		/// <summary>
		/// 選択状態にする
		/// </summary>
		public void SetSelection()
		{
			IsSelected = true;
			ChangeSelection();
		}

		/// <summary>
		/// 未選択状態にする
		/// </summary>
		public void RemoveSelection()
		{
			IsSelected = false;
			ChangeSelection();
		}

		/// <summary>
		/// 選択状態を設定
		/// </summary>
		void ChangeSelection()
		{
			outer.enabled = IsSelected;
			inner.enabled = IsSelected;

			if (IsSelected)
			{
				StartAnimating();
			}
			else
			{
				StopAnimating();
			}
		}

		/// <summary>
		/// アニメーション停止
		/// </summary>
		void StopAnimating()
		{
			if (isAnimating == false)
			{
				return;
			}

			// Stopping the tweens mid-loop leaves the inner mark at a partial scale and alpha,
			// which StartAnimating resets.
			iTween.Stop(outer.gameObject);
			iTween.Stop(inner.gameObject);
			isAnimating = false;
		}

		/// <summary>
		/// アニメーション開始
		/// </summary>
		void StartAnimating()
		{
			if (isAnimating)
			{
				return;
			}

			// アニメーションを切っていたら初めの見た目と違うので、初期化しておく。
			inner.transform.localScale = Vector3.one;
			inner.color = new Color(inner.color.r, inner.color.g, inner.color.b, 1f);
			// Each loop goes from 2.4 times the size down to the normal size in 1 s, while the
			// alpha goes from 0 up to 1 over the same second.
			iTween.ScaleFrom(inner.gameObject, iTween.Hash("scale", innerScaledSize,
				"time", innerScaledTime,
				"easetype", iTween.EaseType.easeOutCubic,
				"looptype", iTween.LoopType.loop));

			iTween.FadeFrom(inner.gameObject, iTween.Hash("alpha", 0f, "amount", 1f,
				"time", innerScaledTime,
				"easetype", iTween.EaseType.linear,
				"looptype", iTween.LoopType.loop));

			isAnimating = true;
		}

		/// <summary>
		/// 有効にする
		/// </summary>
		public void Activate()
		{
			gameObject.SetActive(true);
			// SetActive alone does not restore the images or the animation, so the current
			// IsSelected state is applied again.
			ChangeSelection();
		}

		/// <summary>
		/// 無効にする
		/// </summary>
		public void Deactivate()
		{
			// Only the object is disabled, and isAnimating keeps its value.
			gameObject.SetActive(false);
		}
	}
}
