/*
 * Controls a second life bar shown while a barrier holds, wrapping a MyLifePointBar that Start
 * takes from the same GameObject. Initialize sets its range and value, DoDamage plays its damage
 * effect, and the other methods show, hide or read the bar.
 */
using Selririx.Framework;
using Selririx.Moefan.Utils;
using System.Collections;
using UnityEngine;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.Battle
{
    //スキル抵抗中に表示するHPゲージ

    public class BarrierLifePointController : SelririxMonoBehaviour
    {
        public MyLifePointBar slider; //表示バー
        private long maxLifePoint;

        public BarrierLifePointController() { }

        public void Start()
        {
            // Overrides any slider assigned in the Inspector, so Initialize before Start uses that
            // assigned one.
            this.slider = GetComponent<MyLifePointBar>();
        }

        //初期化
        public void Initialize(int maxLifePoint, int currentLifePoint)
        {
            this.maxLifePoint = maxLifePoint;
            this.slider.Initialize(currentLifePoint, 0, maxLifePoint);
        }

        //再描画
        public IEnumerator DoDamage(long damage, float enemyMonsterDamagedEffectSecond)
        {
            IEnumerator itr = slider.DoDamagedEffect(damage, enemyMonsterDamagedEffectSecond);
            // Re-yields each step of the bar's effect, so callers can run or nest it as a
            // coroutine.
            while (itr.MoveNext())
            {
                yield return itr.Current;
            }
        }

        //表示する
        public void SetVisible()
        {
            this.slider.gameObject.SetActive(true);
        }

        //非表示にする
        public void SetInvisible()
        {
            this.slider.gameObject.SetActive(false);
        }

        //表示されているかどうか
        public bool IsVisible()
        {
            return this.slider.gameObject.activeSelf;
        }

        //HPを確認する
        public long RestLifePoint()
        {
            // The bar's current value is cast to long.
            return (long)this.slider.currentValue;
        }
    }
}
