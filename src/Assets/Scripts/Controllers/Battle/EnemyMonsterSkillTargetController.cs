using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Battle
{
	/// <summary>
	/// 敵モンスター用ターゲット表示コントローラー
	/// </summary>
	public class EnemyMonsterSkillTargetController : SelririxMonoBehaviour
	{
		/// <summary>
		/// ジャンプ中かどうか
		/// </summary>
		private bool isJumping;

		/// <summary>
		/// 初期位置
		/// </summary>
		private Vector3 defaultPosition;

		/// <summary>
		/// 自分の画像
		/// </summary>
		private Image myImage;

		/// <summary>
		/// アニメーション周期（秒）
		/// </summary>
		private readonly float animationLoopTime = 0.5f;

		/// <summary>
		/// アニメーション高さの割合
		/// </summary>
		private readonly float jumpHeightRatio = 0.1f;

		/// <summary>
		/// 自分の画像
		/// </summary>
		private Image MyImage
		{
			get
			{
				// The lookup is cached lazily because SetType or Show may run before Start.
				if (this.myImage == null)
				{
					myImage = GetComponent<Image>();
				}
				return myImage;
			}
		}

		/// <summary>
		/// 選択状態に入っているか
		/// </summary>
		public bool IsSelected
		{
			get;
			private set;
		}

		/// <summary>
		/// 初期化
		/// </summary>
		void Start()
		{
			IsSelected = false;
			MyImage.enabled = false;
			// This is captured once. StartJumping snaps back to it, so repeated jumps never drift.
			this.defaultPosition = transform.position;
		}

		/// <summary>
		/// スキルの種類を設定
		/// </summary>
		/// <param name="type">スキルの種類</param>
		public void SetType(SkillTargetType type)
		{
			MyImage.overrideSprite = BattleResourceManager.Instance.LoadSkillTargetIcon(type);
		}

		/// <summary>
		/// スキル選択モードに入った時の処理
		/// </summary>
		public void SetSelection()
		{
			IsSelected = true;
		}

		/// <summary>
		/// スキル未選択時の処理
		/// </summary>
		public void RemoveSelection()
		{
			IsSelected = false;
		}

		/// <summary>
		/// ジャンプ中ならば停止
		/// </summary>
		private void StopJumping()
		{
			if (isJumping == false)
			{
				return;
			}

			// Stopping the tween also drops its pending oncomplete, which ends the MoveUp/MoveDown
			// chain.
			iTween.Stop(gameObject);
			isJumping = false;
		}

		/// <summary>
		/// ジャンプ中でなければ開始
		/// </summary>
		public void StartJumping()
		{
			if (isJumping)
			{
				return;
			}

			this.transform.position = this.defaultPosition;
			MoveUp();
			isJumping = true;
		}

		/// <summary>
		/// 上へ
		/// </summary>
		public void MoveUp()
		{
			// MoveUp and MoveDown call each other by name through iTween's oncomplete, so renaming
			// either breaks the loop.
			Move(this.jumpHeightRatio, iTween.EaseType.easeOutCubic, "MoveDown");
		}

		/// <summary>
		/// 下へ
		/// </summary>
		public void MoveDown()
		{
			Move(-1f * this.jumpHeightRatio, iTween.EaseType.easeInCubic, "MoveUp");
		}

		/// <summary>
		/// 移動
		/// </summary>
		/// <param name="jumpHeightRatio">ジャンプ高さ割合</param>
		/// <param name="easeType">イージング</param>
		/// <param name="onCompleteName">完了時関数名</param>
		public void Move(float jumpHeightRatio, iTween.EaseType easeType, string onCompleteName)
		{
			// The distance is 0.1 × height × world y scale. For example, a height of 80 at scale 1
			// moves 8 up, then 8 down, each in 0.25 s.
			float moveValue = jumpHeightRatio
				* this.MyImage.rectTransform.sizeDelta.y
				* this.MyImage.transform.lossyScale.y;
			iTween.MoveAdd(gameObject, iTween.Hash("y", moveValue,
				"time", this.animationLoopTime / 2,
				"easetype", easeType,
				"oncompletetarget", gameObject,
				"oncomplete", onCompleteName));
		}

		/// <summary>
		/// 表示
		/// </summary>
		public void Show()
		{
			MyImage.enabled = true;
			StartJumping();
		}

		/// <summary>
		/// 非表示
		/// </summary>
		public void Hide()
		{
			StopJumping();
			MyImage.enabled = false;
		}
	}
}
