/*
 * Two battle effects for game over: one runs the BattleController's game-over disappearance, and
 * the other shows the game-over logo. Each forwards every value its coroutine yields and marks
 * itself finished only after the coroutine ends.
 */
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Models.Battle;
using System.Collections;

namespace Selririx.Moefan.Views.Battle
{
    public class BattleGameOverWipeEffect: BaseEffect
    {
        private BattleController battleController;

        public BattleGameOverWipeEffect(BattleController battleController)
        {
            this.battleController = battleController;
        }

        public override IEnumerator Execute()
        {
            // Finished is set only after this iterator is exhausted, so a sequence that places
            // this before the logo effect waits until the parts have disappeared.
            IEnumerator e = battleController.DisappearPartsForGameOver();
            while (e.MoveNext())
            {
                yield return e.Current;
            }

            yield return FinalizeExecution();
        }
    }

    public class BattleGameOverWindowStartEffect: BaseEffect
    {
        private BattleGameOverWindowController battleGameOverWindowController;

        public BattleGameOverWindowStartEffect(BattleGameOverWindowController battleGameOverWindowController)
        {
            this.battleGameOverWindowController = battleGameOverWindowController;
        }

        public override IEnumerator Execute()
        {
            IEnumerator e = battleGameOverWindowController.AppearLogo();
            while (e.MoveNext())
            {
                yield return e.Current;
            }

            yield return FinalizeExecution();
        }
    }
}
