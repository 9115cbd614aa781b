/*
 * Opens the tutorial with the first story: it reports the tutorial start, plays the date music,
 * talks, shows an area background, talks again and ends the step at Battle1 in the game start
 * scene.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UniRx;
using UnityEngine;

namespace Selririx.Moefan.Controllers.Tutorial.Story1
{
    public class TutorialStory1Controller : TutorialSimpleController
    {
        public GameObject backgroundParentObject;

        void Start() {
            var dao = new TutorialReportStatusDao();
            // The KPI track is sent only when MarkStatus returns true.
            if (dao.MarkStatus(TutorialReportStatus.ReportStatus.TutorialStart)) {
                ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(
                    KPIManager.TrackTarget.Tutorial,
                    TutorialReportStatus.ReportStatus.TutorialStart.ToString());
            }

            AudioManager.PlayForBGMByBGMKey(BGMKey.Date);

            Observable.FromCoroutine(() => StartTalk("Story1/tutorial_story1_01")).
                SelectMany(ShowBackground).
                SelectMany(StartTalk("Story1/tutorial_story1_02")).
                SelectMany(StartEnd(User.TutorialStatus.Battle1, SceneNames.GameStart)).
                Subscribe(_ => { }).AddTo(this);
        }

        IEnumerator ShowBackground() {
            var backgroundPrefab = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadAreaBackground(8, "normal");
            var backgroundObject = Object.Instantiate(backgroundPrefab);
            // Passing false keeps the prefab's local position, rotation and scale under the new
            // parent instead of its world placement.
            backgroundObject.transform.SetParent(backgroundParentObject.transform, false);
            yield return null;
        }
    }
}
