// Stand-in for TextFx's TextFxNative (animated text on a native text renderer): holds its font; its animations end at once.
using System;
using UnityEngine;

namespace TextFx
{
	public class TextFxNative : MonoBehaviour
	{
		Font font;
		readonly TextFxAnimationManager animationManager = new TextFxAnimationManager();

		public TextFxAnimationManager AnimationManager
		{
			get { return animationManager; }
		}

		public void SetFont(Font font)
		{
			this.font = font;
		}
	}

	public class TextFxAnimationManager
	{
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
}
