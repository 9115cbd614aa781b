/*
 * Fills the slots of an enemy layout prefab with the team's monsters. Each EnemyLayoutSetting, in
 * list order, takes the next monster. Settings beyond the monster count stay uninitialized, and
 * monsters beyond the setting count get no slot. Every EnemyMonsterController under a filled slot
 * is initialized with that slot's monster and collected, so one monster may end up with several
 * controllers.
 */
using UnityEngine;
using System.Collections.Generic;
using System;

using Selririx.Logging;
using Selririx.Framework;

using Selririx.Moefan.Utils;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Views.Battle.Layouts;
using Selririx.Moefan.Views.Common;
using Selririx.Moefan.Views.Common.Texts;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Controllers.Battle;

namespace Selririx.Moefan.Controllers.Battle
{
    public class EnemyTeamLayoutController : SelririxMonoBehaviour
    {
        public List<EnemyLayoutSetting> enemyLayoutSettings;

        EnemyMonsterTeam enemyTeam;
        List<EnemyMonsterController> enemyMonsterControllers;

        public void Initialize(EnemyMonsterTeam enemyTeam)
        {
            // Each call rebuilds the list from scratch.
            enemyMonsterControllers = new List<EnemyMonsterController> ();
            this.enemyTeam = enemyTeam;
            var enemies = this.enemyTeam.GetMonsters ();

            int cnt = 0;
            foreach (var setting in enemyLayoutSettings) {
                if (cnt < enemies.Count) {
                    var monster = enemies [cnt++];
                    setting.Initalize (monster.Param.Monster);

                    // isBossOption is taken from the slot rather than the monster: it is true
                    // exactly when the slot's size is EnemySize.Small.
                    monster.isBossOption = ( setting.GetEnemySize() == EnemyLayoutSetting.EnemySize.Small );

                    ForAllChildComponents<EnemyMonsterController>(setting.gameObject,controller => {
                        controller.Initialize (monster);
                        enemyMonsterControllers.Add (controller);
                    });
                }
            }
        }
        public List<EnemyMonsterController> GetEnemyMonsterControllers(){
            return this.enemyMonsterControllers;
        }
    }
}
