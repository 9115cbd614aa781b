/*
 * Keeps one gauge-progress entry for each registered action object. Each Progress call advances
 * all entries and returns the actions whose gauges filled during that call. Every sixth call it
 * first reorders the entries in ascending order of current gauge, so the lowest gauge advances
 * first. Registering an object subscribes to its death notice, and that notice removes its entry.
 * Initialize must run before any other method, because it creates the list and loads the battle
 * speed settings: their active speed is each gauge's maximum, and their penalty time is used by
 * SetPenalty.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Services;
using Selririx.Moefan.Services.EventHandler;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;

namespace Selririx.Moefan.Managers.Battle
{
    public class MonsterActionManager : SelririxMonoBehaviour
    {
        /// <summary>
        /// Entries in the order Progress advances them. The order changes through periodic sorting,
        /// adds, deaths and ResetWave.
        /// </summary>
        private List<MonsterActionProgress> actionProgresses;
        /// <summary>
        /// Counts down calls until the next sort. Its starting value of 0 makes the first Progress
        /// call sort.
        /// </summary>
        int sortingUpdateCounter;
        /// <summary>
        /// Divides the gauge maximum into start offsets for objects added as a batch.
        /// </summary>
        int MonsterCountPerWave = 8;
        int sortingUpdateInterval = 5;

        private BattleSpeedDao battleSpeedDao;
        private BattleSpeed battleSpeed;

        public MonsterActionManager()
        {
        }

        public void Initialize()
        {
            actionProgresses = new List<MonsterActionProgress>();
            battleSpeedDao = new BattleSpeedDao();
            battleSpeed = battleSpeedDao.Get();

        }

        public void Show()
        {

        }

        /// <summary>
        /// ゲージをスピード分だけ進行させ、アクションを起こすタイミングのオブジェクトを実行する
        /// </summary>
        /// <returns></returns>
        public List<BattleMonsterAction> Progress()
        {
            // With an interval of 5 the counter runs 0, 5, 4, 3, 2, 1, 0, so sorting happens on
            // the first call and on every sixth call after it.
            if (sortingUpdateCounter == 0)
            {
                if (actionProgresses.Count > 0)
                {
                    actionProgresses.Sort((a, b) =>
                    {
                        // Gauges are scaled by 100 and truncated before comparing. For example,
                        // 0.503 and 0.507 both become 50 and fall through to the Id tie-break.
                        var o = (int)(a.GetCurrentGaugeSpeed() * 100) - (int)(b.GetCurrentGaugeSpeed() * 100);
                        if (o == 0) return (int)(a.actionObject.Id() - b.actionObject.Id());
                        return o;
                    });
                }
                sortingUpdateCounter = sortingUpdateInterval;
            }
            else
            {
                sortingUpdateCounter -= 1;
            }

            var actions = new List<BattleMonsterAction>();
            actionProgresses.ForEach(t =>
            {
                var action = t.Progress();
                if (action != null)
                {
                    actions.Add(action);
                }
            });
            return actions;
        }

        /// <summary>
        /// アクションをまとめて追加する
        /// </summary>
        /// <param name="actionObjects"></param>
        public void AddActionObjects<T>(List<T> actionObjects) where T : ActionObject
        {
            var current = 0;

            // Objects already registered are skipped, so passing the same list again adds nothing
            // twice.
            var newObjects =
                actionObjects.Filter((l) => !actionProgresses.Exists((ap) => ap.actionObject == (ActionObject)l));
            // Ascending speed order gives the slowest new object index 0 and an empty gauge, while
            // faster ones start further along.
            newObjects.Sort((a, b) => (int)(a.GetSpeed() - b.GetSpeed()));
            newObjects.ForEach(e => AddActionObject(e, current++));
        }

        public void AddActionObject<T>(T actionObject) where T : ActionObject
        {
            AddActionObject(actionObject, 0);
        }

        public void AddActionObject<T>(T actionObject, int index) where T : ActionObject
        {
            // The death subscription lets OnDiedActionObject drop the entry without the caller
            // removing it.
            actionObject.AddOnDiedListener(OnDiedActionObject);

            var max = battleSpeed.activeSpeed;
            // Example: activeSpeed 800 gives a spacer of 100, so index 0 starts at 0, index 2 at
            // 200, and index 8 at the full 800.
            var spacer = max/MonsterCountPerWave;
            actionProgresses.Add(new MonsterActionProgress(actionObject, index*spacer, max, 0));
        }

        /// <summary>
        /// オブジェクト種別よりactionObjectを取得する
        /// </summary>
        /// <param name="objType"></param>
        /// <returns></returns>
        public List<ActionObject> FindByActionObjectType(ActionObjectType objType)
        {
            return ListExtensions.Map(actionProgresses.Filter(l => l.actionObject.GetActionObjectType() == objType), l => l.actionObject);
        }
        /// <summary>
        /// オブジェクト種別よりMonsterActionProgresを取得する
        /// </summary>
        /// <param name="objType"></param>
        /// <returns></returns>
        public List<MonsterActionProgress> FindProgressByActionObjectType(ActionObjectType objType)
        {
            return actionProgresses.Filter(l => l.actionObject.GetActionObjectType() == objType);
        }

        public void ResetActionObject(ActionObject actionObject)
        {
            // Only the first matching entry is reset, and an unregistered object is ignored.
            var action = actionProgresses.Find(m => m.actionObject == actionObject);
            if (action != null)
                action.Reset();
        }

        /// <summary>
        /// ウェーブの変更を行う。
        /// モンスターが拘束中の場合は拘束が解かれるまで引き続きゲージを持ち越す。
        /// </summary>
        public void ResetWave()
        {
            //拘束中：リセットしない・拘束中以外：リセット
            actionProgresses = actionProgresses.Filter(l =>
            {
                // Bound monsters are kept with their gauge unchanged. Every other entry has its
                // gauge and penalty reset and is dropped from the list.
                if (l.actionObject is BattleMonster && (l.actionObject as BattleMonster).IsBind())
                {
                    return true;
                }
                l.Reset();
                return false;
            });
        }

        ///<summary>
        ///アクションゲージペナルティを発生させる
        ///</summary>
        public void SetPenalty(ActionObject actionObject)
        {
            var action = actionProgresses.Find(m => m.actionObject == actionObject);
            // The penalty length comes from battle settings. A value of 0 is ignored by
            // MonsterActionProgress.SetPenalty.
            if (action != null)
                action.SetPenalty(battleSpeed.penartyTime);
        }

        /// <summary>
        /// ActionObjectの死亡通知を受けて、登録を解除する
        /// </summary>
        /// <param name="diedObject"></param>
        private void OnDiedActionObject(ActionObject diedObject)
        {
            var action = actionProgresses.Find(e => e.actionObject == diedObject);
            if (action != null)
            {
                actionProgresses.Remove(action);
            }
        }
    }
}
