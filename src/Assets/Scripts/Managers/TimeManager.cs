/*
 * Wraps Unity's global Time.timeScale so pausing, resuming and speed changes all go through one
 * setter. It also measures a per-frame delta from realtimeSinceStartup, which keeps advancing
 * while timeScale is 0. Pause and Unpause both route through Accelerate into the TimeScale setter.
 * That setter remembers the previous scale whenever it changes, and Unpause restores it.
 */
using UnityEngine;
using Selririx.Framework;


namespace Selririx.Moefan.Managers
{
	/// <summary>
	/// 時間管理
	/// </summary>
	public class TimeManager : SingletonSelririxMonoBehaviour<TimeManager>
	{
		/// 最後に計測した時間.ポーズ中でも計算する
		public float DeltaTimeNeverPaused { get; private set; }

		/// <summary>
		/// Update()毎の差分時間
		/// </summary>
		public float DeltaTime
		{
			get { return Time.deltaTime; }
		}

		/// <summary>
		/// 時間の加速度取得
		/// </summary>
		public float TimeScale
		{
			get { return Time.timeScale; }
			private set {
				// The old scale is saved only when it differs. So 1 → 0 stores 1, and a second
				// call with 0 leaves 1 stored instead of overwriting it with 0.
				if (value != Time.timeScale)
				{
					this.timeScaleBefore = Time.timeScale;
				}
				Time.timeScale = value;
			}
		}


		/// ポーズ中かどうか
		public bool IsPaused
		{
			get { return (TimeScale == 0f); }
		}


		private float timeScaleBefore = 0.0f;
		private float lastRealtimeSinceStartup = 0.0f;

		public void Pause()
		{
			if (IsPaused) {
				return;
			}
			Accelerate(0f);
		}

		/// ポーズ解除
		public void Unpause()
		{
			if (!IsPaused) {
				return;
			}
			Accelerate(timeScaleBefore);
		}


		/// 時間の加速度変更
		public void Accelerate(float rate)
		{
			this.TimeScale = rate;
		}

		#region MonoBehaviour Functions.

		void Awake()
		{
			this.DeltaTimeNeverPaused = 0;
			this.lastRealtimeSinceStartup = Time.realtimeSinceStartup;
		}

		void Update()
		{
			this.DeltaTimeNeverPaused = Time.realtimeSinceStartup - this.lastRealtimeSinceStartup;
			this.lastRealtimeSinceStartup = Time.realtimeSinceStartup;
		}

		void OnDestroy()
		{
			if (this)
			{
				// Puts the global timeScale back to 1 when this manager is destroyed, so the game
				// isn't left frozen or sped up.
				this.TimeScale = 1.0f;
			}
		}
		#endregion
	}
}
