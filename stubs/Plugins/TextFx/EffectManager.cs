// Stand-in for TextFx's legacy EffectManager (letter animations on a text): holds its text and animation settings; animations end at once.
using System;
using System.Collections.Generic;
using UnityEngine;

namespace TextFx.LegacyContent
{
	public class EffectManager : MonoBehaviour
	{
		string text = "";
		readonly List<LetterAnimation> animations = new List<LetterAnimation>();

		public string Text
		{
			get { return text; }
		}

		public void SetText(string text, bool forceAllText)
		{
			this.text = text;
		}

		/// <summary>
		/// index 番目のアニメーション (設定は prefab にあったもの。ここでは空の設定を用意する)
		/// </summary>
		public LetterAnimation GetAnimation(int index)
		{
			while (animations.Count <= index) {
				animations.Add(new LetterAnimation());
			}
			return animations[index];
		}

		/// <summary>
		/// 描画先がないのでアニメーションはすぐ終わり、onFinish を呼ぶ
		/// </summary>
		public void PlayAnimation(Action onFinish)
		{
			if (onFinish != null) {
				onFinish();
			}
		}
	}

	public class LetterAnimation
	{
		readonly List<LetterAction> actions = new List<LetterAction>();

		public LetterAction GetAction(int index)
		{
			while (actions.Count <= index) {
				actions.Add(new LetterAction());
			}
			return actions[index];
		}
	}

	public class LetterAction
	{
		public ActionVector3Progression m_end_pos = new ActionVector3Progression();
	}

	public class ActionVector3Progression
	{
		public Vector3[] Values = new Vector3[1];
	}
}
