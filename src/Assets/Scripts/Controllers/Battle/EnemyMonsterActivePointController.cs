/*
 * Mirrors an enemy's active point on a MySliderBar taken from the same GameObject in Awake. Add
 * and reset notifications both pass the new value straight to the bar, while Initialize and the
 * max-reached notification change nothing.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views;


namespace Selririx.Moefan.Controllers.Battle

{
    public class EnemyMonsterActivePointController : SelririxMonoBehaviour
    {
        BattleMonster monster;
        MySliderBar slider;

        void Awake() {
            slider = GetComponent<MySliderBar>();
        }

        public void Initialize(BattleMonster monster)
        {
            
        }

        public void OnAddActivePoint(float activePoint)
        {
            slider.SetValue(activePoint);
        }

        /// <summary>
        /// A reset takes the value to show from the caller instead of assuming zero.
        /// </summary>
        public void OnResetActivePoint(float activePoint)
        {
            slider.SetValue(activePoint);
        }

        public void OnReachMaxActivePoint()
        {
            
        }
    }
}
