/*
 * Shared flow for sub-tutorials: a talk from the given story path, then the saved sub-tutorial
 * status is loaded or created, passed through the caller's updater and saved, and finally an
 * optional finishing coroutine runs.
 */
using System;
using System.Collections;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using UniRx;

namespace Selririx.Moefan.Controllers.Tutorial.SubTutorial
{
    public class SubTutorialSimpleController : TutorialSimpleController
    {
        protected void StartSubTutorial(
            string storyPath,
            Func<SubTutorialStatus, SubTutorialStatus> subTutorialStatusUpdater,
            Func<IEnumerator> onFinishSubTutorial = null,
            Func<Story, Story> storyFilter = null) {

            // A null finisher is replaced by DoNothing, so the last SelectMany always has a
            // coroutine to run.
            if (onFinishSubTutorial == null) onFinishSubTutorial = DoNothing;

            Observable.FromCoroutine(() => StartTalk(storyPath, true, null, storyFilter, false)).
                SelectMany(StartUpdateSubTutorialStatus(subTutorialStatusUpdater)).
                SelectMany(onFinishSubTutorial).
                Subscribe(_ => { }).AddTo(this);
        }

        IEnumerator StartUpdateSubTutorialStatus(Func<SubTutorialStatus, SubTutorialStatus> subTutorialStatusUpdater) {
            var subTutorialStatusDao = new SubTutorialStatusDao();
            var subTutorialStatus = subTutorialStatusDao.LoadOrNew();
            // Whatever the updater returns is what gets saved.
            subTutorialStatusDao.Save(subTutorialStatusUpdater(subTutorialStatus));
            yield return null;
        }

        IEnumerator DoNothing() {
            yield return null;
        }
    }
}
