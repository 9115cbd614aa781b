/*
 * Runs the boss encounter as one coroutine: it plays the warning jingle, shows the wave display
 * while the field change runs alongside, starts the boss BGM, plays the enemy entrance, waits one
 * second, shows the monster action UI and then finalizes. The wave and encounter enumerators are
 * driven here by MoveNext, so each of their yields becomes a yield of this coroutine and those
 * steps run strictly one after another.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using System.Collections;
using UnityEngine;

namespace Selririx.Moefan.Views.Battle
{
    public class BossEncountEffect : BaseEffect
    {
        private BattleWaveController battleWaveController;
        private EnemyTeamController enemyTeamController;
        private MonsterActionManager monsterActionManager;
        private FieldController fieldController;

        public BossEncountEffect(BattleWaveController battleWaveController, EnemyTeamController enemyTeamController, MonsterActionManager monsterActionManager, FieldController fieldController)
        {
            this.battleWaveController = battleWaveController;
            this.enemyTeamController = enemyTeamController;
            this.monsterActionManager = monsterActionManager;
            this.fieldController = fieldController;
        }

        public override IEnumerator Execute()
        {
            AudioClip warningSE = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleWarning);
            AudioManager.PlayForJingle(warningSE);

            IEnumerator waveEnumerator = this.battleWaveController.Show();
            // Started as a separate coroutine rather than driven like the wave enumerator, so the
            // field change runs in parallel with the wave display instead of delaying it.
            StartCoroutine(fieldController.ChangeBossField(8.00f));
            while (waveEnumerator.MoveNext())
            {
                yield return waveEnumerator.Current;
            }

            // The BGM is chosen only after the wave display has finished: BattleBoss2 in a special
            // area, otherwise BattleBoss1.
            if (this.battleWaveController.IsSpecialArea)
            {
                AudioManager.PlayForBGMByBGMKey(BGMKey.BattleBoss2);
            }
            else
            {
                AudioManager.PlayForBGMByBGMKey(BGMKey.BattleBoss1);
            }

            IEnumerator encountEnumerator = this.enemyTeamController.Encount();
            while (encountEnumerator.MoveNext())
            {
                yield return encountEnumerator.Current;
            }

            yield return new WaitForSeconds(1.0f);
            this.monsterActionManager.Show();

            yield return FinalizeExecution();
        }
    }
}
