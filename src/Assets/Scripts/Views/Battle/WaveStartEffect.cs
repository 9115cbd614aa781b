/*
 * Runs the normal wave start as one coroutine: it drives the wave display to completion, plays the
 * wave-start voice for the player team, drives the enemy entrance and then shows the monster
 * action UI before finalizing. Each enumerator is stepped through MoveNext, so its yields become
 * this coroutine's yields and the steps never overlap.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
    public class WaveStartEffect : BaseEffect
    {
        private BattleWaveController battleWaveController;
        private EnemyTeamController enemyTeamController;
        private PlayerMonsterTeam playerTeam;
        private MonsterActionManager monsterActionManager;

        public WaveStartEffect(BattleWaveController battleWaveController, PlayerMonsterTeam playerTeam, EnemyTeamController enemyTeamController, MonsterActionManager monsterActionManager)
        {
            this.battleWaveController = battleWaveController;
            this.playerTeam = playerTeam;
            this.enemyTeamController = enemyTeamController;
            this.monsterActionManager = monsterActionManager;
        }

        public override IEnumerator Execute()
        {
            IEnumerator enumerator = this.battleWaveController.Show();
            while (enumerator.MoveNext())
            {
                yield return enumerator.Current;
            }

            // Collects one image id per player monster for the voice call; the call is not
            // yielded, so the enemy entrance begins right after it in the same step.
            List<long> ids = this.playerTeam.GetMonsters().Map(l => StructUtil.Wrap(l.Param.Monster.GetImageId()));

            // モンスター台詞再生
            SceneSelririxMonoBehaviour<BattleResourceManager>.Instance.PlayMultiMonsterVoice(ids, VoiceType.WaveStart);

            IEnumerator encountEnumerator = this.enemyTeamController.Encount();
            while (encountEnumerator.MoveNext())
            {
                yield return encountEnumerator.Current;
            }
            this.monsterActionManager.Show();

            // エフェクト完了！終了！
            yield return FinalizeExecution();
        }
    }
}
