/*
 * Shows a monster's active point on a MySliderBar taken from the same GameObject. Adding and
 * resetting both just pass the new value to the slider, and Disappear hides the object at once as
 * a coroutine step.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Models.Battle;
using Selririx.Framework;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Models;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerMonsterActivePointController : SelririxMonoBehaviour
	{
		/// <summary>
		/// 実体を引っ張ってくるためのデータ
		/// </summary>
		private BattleMonster monster;

		/// <summary>
		/// SliderBar
		/// </summary>	
		private MySliderBar slider;

		private void Awake()
		{
			// The slider is fetched in Awake, so it must sit on this object before any active
			// point call arrives.
			slider = GetComponent<MySliderBar>();
		}

		public void Initialize(BattleMonster monster)
		{

		}

		public void OnAddActivePoint(float activePoint)
		{
			slider.SetValue(activePoint);
		}

		public void OnResetActivePoint(float activePoint)
		{
			slider.SetValue(activePoint);
		}

		public void OnReachMaxActivePoint()
		{

		}

		/// <summary>
		/// あっという間に消える場合はこれ
		/// </summary>
		/// <returns>The disappear.</returns>
		public IEnumerator Disappear()
		{
			// As an iterator, the object is deactivated only when the caller first advances it.
			this.gameObject.SetActive(false);
			yield return null;
		}

	}
}
