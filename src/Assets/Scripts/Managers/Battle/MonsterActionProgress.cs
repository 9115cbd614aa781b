/*
 * Tracks one action object's gauge from its start value toward MaxSpeed, adding the object's speed
 * times the frame delta on each Progress call. When the gauge is full it stops, asks the object
 * for its action and returns it. The action's after-callback clears the stop flag, and the next
 * Progress call sees the full gauge, resets it to zero and notifies listeners and the object of
 * the restart. An optional penalty time freezes the gauge while that time counts down by frame
 * delta.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Services.EventHandler;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Managers.Battle
{
    /// <summary>
    /// モンスターのアクションゲージの進行にまつわる情報をまとめたクラス
    /// </summary>
    public class MonsterActionProgress : ActionProgressObject
    {
        /// <summary>
        /// モンスターがアクションするまでの時間を監視するオブジェクト
        /// </summary>
        public ActionObject actionObject;
        /// <summary>
        /// actionObjectに関連する、現在のアクションゲージ
        /// 0 - MaxSpeed
        /// </summary>
        private float currentGaugeSpeed;        // 現在のスピード(ゲージ)
        /// <summary>
        /// アクション中かどうかを示すフラグ
        /// このフラグがtrueのときは、updateの処理は何もしない
        /// </summary>
        public bool isStop;
        private float MaxSpeed;
        private float MinSpeed;
        private BattleSpeedDao battleSpeedDao;
        private BattleSpeed battleSpeed;
        /// <summary>
        /// Holds the remaining freeze time while a penalty is active. No value means the gauge
        /// advances normally.
        /// </summary>
        private Option<float> penaltyTime;

        /// <summary>
        /// onActionBeforeイベントハンドラ
        /// </summary>
        public event Action<MonsterActionProgress> onActionBefore
        {
            add { onActionBeforeHandler += value; }
            remove { onActionBeforeHandler -= value; }
        }
        /// <summary>
        /// onActionAfterイベントハンドラ
        /// </summary>
        public event Action<MonsterActionProgress> onActionAfter
        {
            add { onActionAfterHandler += value; }
            remove { onActionAfterHandler -= value; }
        }
        /// <summary>
        /// Both handlers start as no-op delegates, so they can be invoked while nothing is
        /// subscribed.
        /// </summary>
        private Action<MonsterActionProgress> onActionBeforeHandler = _ => {};
        private Action<MonsterActionProgress> onActionAfterHandler = _ => {};

        /// <summary>
        /// 初回生成用
        /// 各初期値をそれぞれ設定する
        /// </summary>
        /// <param name="actionObject"></param>
        /// <param name="initSpeed"></param>
        /// <param name="maxSpeed"></param>
        /// <param name="minSpeed"></param>
        public MonsterActionProgress(ActionObject actionObject, float initSpeed, float maxSpeed, float minSpeed)
        {
            MaxSpeed = maxSpeed;
            MinSpeed = minSpeed;
            this.actionObject = actionObject;
            penaltyTime =new None<float>();
            // Reset(float) only sets the gauge, so construction raises no penalty notification.
            Reset(initSpeed);
            battleSpeedDao = new BattleSpeedDao();
            battleSpeed = battleSpeedDao.Get();

        }

        /// <summary>
        /// cs_43
        /// アクションゲージの速度を取得する
        /// </summary>
        /// <returns></returns>
        public float GetCurrentGaugeSpeed()
        {
            return currentGaugeSpeed;
        }

        /// <summary>
        /// cs_43
        /// アクションゲージの停止時間を返す
        /// </summary>
        /// <returns></returns>
        public float GetPenartyTime()
        {
            // Returns the remaining freeze time, or 0 when no penalty is active.
            if(penaltyTime.IsDefined()){
                return penaltyTime.Get();
            }
            return 0;
        }

        /// <summary>
        /// 現在のゲージを加算する（Time.deltaTime分）、モンスターがアクションを行うタイミングを見計らう
        /// </summary>
        /// <returns></returns>
        public BattleMonsterAction Progress()
        {
            // While an action is running, the gauge is frozen and no penalty time elapses.
            if (isStop)
            {
                return null;
            }

            // A gauge exactly at MaxSpeed here means the previous action has ended and cleared
            // isStop. The gauge restarts from 0 and any penalty is released before this frame's
            // advance.
            if (!isStop && currentGaugeSpeed == MaxSpeed)
            {
                Reset();
                if (onActionAfterHandler != null)
                {
                    onActionAfterHandler(this);
                }
                actionObject.OnRestart(this); //参照元リセットを行うメソッド
            }

            //ペナルティタイム中ならペナルティ時間を減算
            if (penaltyTime.IsDefined())
            {
                // Example: a penalty of 1.5 with DeltaTime 0.5 leaves 1.0, then 0.5, and is
                // released on the third frame. Storing the remainder calls OnPenaltyChanged(true)
                // again on each frame in between.
                var timePenalty = penaltyTime.GetOrElse(0);
                timePenalty -= TimeManager.Instance.DeltaTime;
                if(timePenalty<=0){
                    ReleasePenalty();
                }
                else{
                    SetPenalty(timePenalty);
                }
            }else{
                // Quick objects fill the gauge in a single call regardless of their speed.
                if (actionObject.IsQuick())
                {
                    currentGaugeSpeed = MaxSpeed;
                }
                else
                {
                    currentGaugeSpeed += actionObject.GetSpeed() * TimeManager.Instance.DeltaTime;
                    // Example: MaxSpeed 800, speed 200 and DeltaTime 0.5 add 100. The clamp keeps
                    // the gauge within MinSpeed to MaxSpeed, so a negative speed cannot push it
                    // below the minimum.
                    currentGaugeSpeed = Mathf.Min(MaxSpeed, Mathf.Max(MinSpeed, currentGaugeSpeed));
                }
                // The object receives a fill ratio from 0 to 1; for example, 400 of 800 gives 0.5.
                actionObject.OnProgress(this, currentGaugeSpeed/MaxSpeed);
            } 
            //アクション発動
            if (currentGaugeSpeed >= MaxSpeed)
            {
                currentGaugeSpeed = MaxSpeed;
                isStop = true;
                // isStop is set before Action is called, and onActionBefore fires only after
                // Action returns.
                var testAction = actionObject.Action();
                onActionBeforeHandler(this);
                // If Action returns null, isStop stays true and Progress keeps returning null
                // until other code clears the public isStop field.
                if(testAction!=null){
                    testAction.AddOnActionAfter((v) => {
                      isStop = false;
                    });
                }
                return testAction;
            }
            return null;
        }

        /// <summary>
        /// アクションペナルティ
        /// </summary>
        public void SetPenalty(float penaltyTime)
        {
            //0ならペナルティなし
            if( penaltyTime==0 ) return;
            // Because 0 returns early, a zero penalty leaves any current penalty untouched. A
            // negative value is stored and then released on the next advancing Progress call.
            this.penaltyTime=new Some<float>(penaltyTime);
            actionObject.OnPenaltyChanged(true);
        }
        /// <summary>
        /// 現在のゲージを設定する。
        /// </summary>
        /// <param name="position"></param>
        public void SetCurrentSpeed(float position)
        {
            // Sets the gauge without clamping. Exactly MaxSpeed is treated as a finished action on
            // the next Progress call and reset to 0.
            currentGaugeSpeed = position;
        }

        /// <summary>
        /// アクションペナルティを解除する
        /// </summary>
        public void ReleasePenalty()
        {
            penaltyTime = new None<float>();
            actionObject.OnPenaltyChanged(false);
        }


        /// <summary>
        /// ゲージをリセットする。
        /// </summary>
        public void Reset()
        {
            // Unlike Reset(float), this also releases the penalty, so it always raises
            // OnPenaltyChanged(false).
            Reset(0);
            ReleasePenalty();
        }

        /// <summary>
        /// ゲージをリセットする。
        /// </summary>
        public void Reset(float initSpeed)
        {
            currentGaugeSpeed = initSpeed;
        }

    }
}
