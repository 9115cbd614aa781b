/*
 * Shows a monster's ability point on a Text by holding one pending change and pushing it into a
 * CounterController on the same object. The counter reports each value back through onSetNum, and
 * that callback rewrites the text. Only one delta is pending at a time, so a new update commits
 * the old one first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Models.Battle;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.Common;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterAbilityPointController : SelririxMonoBehaviour
	{
		/// <summary>
		/// 実体を引っ張ってくるためのデータ
		/// </summary>
		private BattleMonster monster;

		/// <summary>
		/// アビリティポイント表示部分
		/// </summary>
		private Text text;

		/// <summary>
		/// アビリティポイントカウンタ
		/// </summary>
		private CounterController abilityPointCounter;

		/// <summary>
		/// 変化するアビリティポイント
		/// </summary>
		private long deltaAbilityPoint = 0L;

		/// <summary>
		/// ポイントが反映される時間
		/// </summary>
		private float commitAbilityPointTime = 0.1f;

		private void Awake()
		{
			text = GetComponent<Text>() as Text;
			abilityPointCounter = GetComponent<CounterController>();
			// The counter alone drives the text, so the displayed number follows its animation.
			abilityPointCounter.onSetNum += (num) => SetAbilityPoint(num);
		}

		public void Initialize(BattleMonster monster)
		{
			this.monster = monster;
		}

		public void CommitAbilityPoint()
		{
			// A zero delta is not sent to the counter, and the pending value is cleared in every
			// case.
			if (deltaAbilityPoint != 0L)
			{
				abilityPointCounter.AddNum(deltaAbilityPoint, commitAbilityPointTime);
			}
			deltaAbilityPoint = 0L;
		}

		public void OnUpdateAbilityPoint(float deltaAbilityPoint)
		{
			// Committing first keeps back-to-back updates from being lost.
			if (this.deltaAbilityPoint != 0L)
				CommitAbilityPoint();

			// The cast truncates toward zero: 2.7 becomes 2 and -2.7 becomes -2.
			this.deltaAbilityPoint = (long)deltaAbilityPoint;
		}

		private void SetAbilityPoint(long abilityPoint)
		{
			text.text = abilityPoint.ToString();
		}

		public string GetTextString()
		{
			return String.Empty;
		}

	}
}
