/*
 * Drives the player team's LP bar, a MyLifePointBar on the same object, together with its damage
 * and recovery pop-up effects. Initialize must be called before the other methods, because it
 * stores the bar and the team. DoDamagedEffect shows a damage number and shakes the bar, waits,
 * then drains the bar. DoDamageEndedEffect afterwards moves the trailing damage gauge after it.
 * DoRecoveredEffect runs its text and bar fill at the same time. Each effect ends by setting the
 * bar directly to its clamped final value.
 */
using System.Collections;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Views;

namespace Selririx.Moefan.Controllers.Battle
{
    /// <summary>
    /// プレイヤーチームのLPを管理するコントローラークラス.
    /// <para>
    /// このスクリプトはバトルシーンに配置されているPlayerLifePointControllerオブジェクトにアタッチされています。
    /// </para>
    /// </summary>
    public class PlayerTeamLifePointController : SelririxMonoBehaviour
    {
        ///<summary>
        ///プレイヤーチームのデータ.
        ///</summary>
        private PlayerMonsterTeam team;

        ///<summary>
        ///LPゲージのオブジェクト.
        ///</summary>
        private MyLifePointBar slider;

        //被ダメージエフェクトのプレハブ
        public GameObject damagedEffectPrefab;

        //ダメージ表示
        public GameObject damagedLifePointEffectPrefab;

        //回復エフェクト
        public GameObject recoveredLifePointEffectPrefab;

        /// <summary>
        /// ダメージエフェクトの時間
        /// </summary>
        public float damagedEffectUpSecond = 0.4f;

        /// <summary>
        /// ダメージエフェクトの時間
        /// </summary>
        public float damagedEffectMoveSecond = 0.3f;

        /// <summary>
        /// ゲージをへらすエフェクトの時間
        /// </summary>
        public float damagedGaugeEffectSecond = 0.2f;

        /// <summary>
        /// 回復エフェクトの時間
        /// </summary>
        public float recoveredEffectSecond = 1f;

        /// <summary>
        /// ダメージ表示のプレハブの調整
        /// </summary>
        public Vector2 damagedLifePointEffectPositionAdjust = Vector2.zero;

        //被ダメージ
        Coroutine damagedCoroutine;
        //回復
        Coroutine recoveredCoroutine;

        /// <summary>
        /// 初期化: 画面構成を初期化し、PlayerMonsterの初期化メソッドを呼び出す.
        /// </summary>
        /// <param name="team">使用者チームのデータ.</param>
        public void Initialize(PlayerMonsterTeam team)
        {
            // The bar component is looked up again on every Initialize. Its value range runs from
            // 0 to the team's max LP.
            slider = GetComponent<MyLifePointBar>();

            //最大LPの初期化.
            //スライダーの画面上での値を表すプロパティを初期化し、色変更などを実行.
            slider.Initialize(team.LifePoint, 0.0f, team.MaxLifePoint);

            this.team = team;
        }

        /// <summary>
        /// 現在のLPを設定する.
        /// </summary>
        public void SetCurrentLifePoint(long lifePoint)
        {
            // Re-initializes the bar with the given value and the team's max, so Initialize must
            // have stored team first.
            slider.Initialize(lifePoint, 0.0f, team.MaxLifePoint);
        }

        /// <summary>
        /// ダメージ演出.
        /// </summary>
        /// <param name="finalDamage">損害の数値</param>
        /// <param name="lifeDamage">LPから減らす値</param>
        public IEnumerator DoDamagedEffect(long finalDamage, long lifeDamage)
        {
            //ダメージエフェクト後のLPを取得.
            var finishedLifePoint = (long)Mathf.Max(slider.currentValue - lifeDamage, 0);
            // With the defaults the whole effect takes 0.4 + 0.3 = 0.7 s, and the shake lasts half
            // of that, 0.35 s.
            float allEffectSecond = damagedEffectUpSecond + damagedEffectMoveSecond;
            //ダメージのエフェクトを表示
            var text = Instantiate(damagedLifePointEffectPrefab) as GameObject;
            // The text is placed under this object's grandparent with false, so it keeps its
            // prefab local position before the adjustment is added.
            text.transform.SetParent(transform.parent.parent, false);
            Vector3 pos = text.transform.localPosition;
            pos.x += damagedLifePointEffectPositionAdjust.x;
            pos.y += damagedLifePointEffectPositionAdjust.y;
            text.transform.localPosition = pos;

            //シェイク
            iTween.ShakePosition(gameObject, iTween.Hash("amount", new Vector3(1, 0, 0), "includechildren", false, "time", allEffectSecond / 2.0f));
            Vector3 targetPosition = transform.position;
            // The target is the top edge of the bar in world units: half the rect height times the
            // world scale.
            targetPosition.y += (rectTransform.sizeDelta.y / 2 * rectTransform.lossyScale.y);

            StartCoroutine(text.GetComponent<PlayerMonsterDamagedTextController>().DoEffect(finalDamage, damagedEffectUpSecond, damagedEffectMoveSecond, targetPosition));
            // The bar starts draining only after the number has finished its rise time. The text
            // is destroyed once the drain time has passed.
            yield return new WaitForSeconds(damagedEffectUpSecond);
            //LPを減らす処理を入れる.
            StartCoroutine(slider.DoDamagedEffect(lifeDamage, damagedEffectMoveSecond));
            yield return new WaitForSeconds(damagedEffectMoveSecond);
            Destroy(text);
            // The final value is clamped at zero, so a current value of 100 with 150 damage ends
            // at 0.
            slider.SetValue(finishedLifePoint);
        }

        /// <summary>
        /// 回復演出
        /// </summary>
        /// <param name="recoveredLifePoint">Recovered life point.</param>
        public IEnumerator DoRecoveredEffect(int recoveredLifePoint)
        {
            // The final value is capped at the team's max: 900 plus 200 with a max of 1000 ends at
            // 1000.
            var finishedLifePoint = (long)Mathf.Min(slider.currentValue + recoveredLifePoint, team.MaxLifePoint);
            var text = Instantiate(recoveredLifePointEffectPrefab) as GameObject;
            text.transform.SetParent(transform.parent.parent, false);
            // The text effect and the bar fill start together and both run for
            // recoveredEffectSecond.
            StartCoroutine(text.GetComponent<PlayerMonsterRecoveredTextController>().DoEffect(recoveredLifePoint, recoveredEffectSecond));
            StartCoroutine(slider.DoRecoveredEffect(recoveredLifePoint, recoveredEffectSecond));
            yield return new WaitForSeconds(recoveredEffectSecond);
            Destroy(text);
            slider.SetValue(finishedLifePoint);
        }

        /// <summary>
        /// 被ダメージ終了演出.
        /// </summary>
        public IEnumerator DoDamageEndedEffect()
        {
            float allEffectSecond = damagedGaugeEffectSecond;
            // Moves the delayed damage gauge down to the current value over
            // damagedGaugeEffectSecond, then waits that long so callers can chain on it.
            StartCoroutine(slider.FollowDamagedGauge(allEffectSecond));
            yield return new WaitForSeconds(allEffectSecond);
        }
    }
}
