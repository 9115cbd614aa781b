/*
 * Three battle effects for the game-clear sequence: one plays the BattleController's game-clear
 * disappearance, and the others show and hide the game-clear logo. Each runs its coroutine step by
 * step inside Execute, passing every yielded value on. Only then does it mark itself finished
 * through FinalizeExecution, so a SequentialEffect waits for the whole animation.
 */
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Models.Battle;
using System.Collections;

namespace Selririx.Moefan.Views.Battle
{
    public class BattleGameClearWipeEffect: BaseEffect
    {
        private BattleController battleController;

        public BattleGameClearWipeEffect(BattleController battleController)
        {
            this.battleController = battleController;
        }

        public override IEnumerator Execute()
        {
            // Driving the iterator inline, instead of starting it separately, keeps IsFinished
            // false until the last step of the disappearance has run.
            IEnumerator e = battleController.DisappearPartsForGameClear();
            while (e.MoveNext())
            {
                yield return e.Current;
            }

            yield return FinalizeExecution();
        }
    }

    public class BattleGameClearWindowStartEffect: BaseEffect
    {
        private BattleGameClearWindowController battleGameClearWindowController;

        public BattleGameClearWindowStartEffect(BattleGameClearWindowController battleGameClearWindowController)
        {
            this.battleGameClearWindowController = battleGameClearWindowController;
        }

        public override IEnumerator Execute()
        {
            // Shows the logo, following the same pattern as the wipe effect above.
            IEnumerator e = battleGameClearWindowController.AppearLogo();
            while (e.MoveNext())
            {
                yield return e.Current;
            }

            yield return FinalizeExecution();
        }
    }

    public class BattleGameClearWindowEndEffect: BaseEffect
    {
        private BattleGameClearWindowController battleGameClearWindowController;

        public BattleGameClearWindowEndEffect(BattleGameClearWindowController battleGameClearWindowController)
        {
            this.battleGameClearWindowController = battleGameClearWindowController;
        }

        public override IEnumerator Execute()
        {
            // Hides the logo, the counterpart of the start effect.
            IEnumerator e = battleGameClearWindowController.DisappearLogo();
            while (e.MoveNext())
            {
                yield return e.Current;
            }

            yield return FinalizeExecution();
        }
    }
}
