/*
 * Battle effect that opens the result window and then shows its loot area, one after the other. It
 * reports finished only after both window coroutines have run to their end.
 */
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Models.Battle;
using System.Collections;

namespace Selririx.Moefan.Views.Battle
{
    public class BattleGameResultWindowStartEffect: BaseEffect
    {
        private BattleGameResultWindowController battleGameResultWindowController;
        private PlayerMonsterTeam monsterPlayerTeam;

        public BattleGameResultWindowStartEffect(BattleGameResultWindowController battleGameResultWindowController, PlayerMonsterTeam monsterPlayerTeam)
        {
            this.battleGameResultWindowController = battleGameResultWindowController;
            this.monsterPlayerTeam = monsterPlayerTeam;
        }

        public override IEnumerator Execute()
        {
            IEnumerator e1 = battleGameResultWindowController.Appear();
            while (e1.MoveNext())
            {
                yield return e1.Current;
            }

            // ShowLootArea starts only once Appear has run to its end, as both iterators are
            // driven inline in order.
            IEnumerator e = battleGameResultWindowController.ShowLootArea();
            while (e.MoveNext())
            {
                yield return e.Current;
            }

            yield return FinalizeExecution();
        }
    }
}
