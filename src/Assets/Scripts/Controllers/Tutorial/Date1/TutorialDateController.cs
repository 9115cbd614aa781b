/*
 * Plays the tutorial date in this order: a before-story, a stroking interaction on the story's
 * center character, an after-story and an additional story. It then moves the user's status to
 * Home1 and loads the game start scene. Start builds the scenario from fixed arguments, and
 * PlayOsawariBeforeStory chains every step through nested completion callbacks. The story player
 * and osawari objects are kept in fields, so each Create method destroys the previous instance
 * before making a new one.
 */
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.User;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using UnityEngine;
using TutorialStatus = Selririx.Moefan.Models.Entities.User.TutorialStatus;

namespace Selririx.Moefan.Controllers.Tutorial.Date1
{
    public class TutorialDateController : SelririxMonoBehaviour
    {
        private const long BackgroundId1 = 8;

        public GameObject storyPlayerPrefab;
        public GameObject osawariPrefab;
        public Sprite backgroundSprite;

        private GameObject storyPlayerObject;
        private GameObject osawariObject;
        private StoryPlayerController storyPlayerController;
        private DateOsawariController osawariController;
        private int dateScenarioListIndex;

        private TutorialDateScenario tutorialDateScenario;

        private ConfigurationDao configurationDao;

        private void Start()
        {
            configurationDao = new ConfigurationDao ();
            tutorialDateScenario = new TutorialDateScenario ("Monster1_NadeNade_Before", "Monster1_NadeNade", "Monster1_NadeNade_After", "AfterStory", 52, "犬耳の女の子", BackgroundId1);

            PlayOsawariBeforeStory(tutorialDateScenario);
        }

        /// <summary>
        /// なで開始前のストーリー再生処理
        /// </summary>
        private void PlayOsawariBeforeStory(TutorialDateScenario tutorialScenario)
        {
            CreateStoryPlayer();
            
            storyPlayerController.Initialize(tutorialScenario.ReadBeforeStory());
            storyPlayerController.SetBackgroundArea(tutorialScenario.background, "normal");
            storyPlayerController.SetBGMKey(BGMKey.Date);

            // The after-story is read before playback starts and is captured by the later
            // callback.
            var afterStory = tutorialScenario.ReadAfterStory();

            GlobalMenuManager.Instance.FadeIn(1.0f, delegate {
                storyPlayerController.Play(delegate {
                    storyPlayerController.FadeOutUI(delegate {
                        storyPlayerController.SetDisplay(true, true);

                        CreateOsawari();

                        // The interaction works on the character already shown at the center
                        // position by the before-story, so that story must leave a character
                        // there.
                        GameObject storyCharacterObject = storyPlayerController.GetStoryCharacterObject(Story.Character.Position.Center);
                        var osawariJson = tutorialScenario.ReadOsawariStory();

                        // The tutorial love gains come from the stored configuration and are set
                        // before Initialize.
                        var configuration = configurationDao.LoadOrException ();
                        osawariController.swipeAddLoveValue = configuration.tutorialSwipeAdditionalLoveValue;
                        osawariController.tapAddLoveValue = configuration.tutorialTapAdditionalLoveValue;

                        osawariController.Initialize (storyCharacterObject, osawariJson, tutorialScenario.monster, backgroundSprite);

                        var bgm = StoryResourceManager.Instance.ReadBgm(BGMResourceKey.Osawari);
                        AudioManager.PlayForBGM(bgm);

                        // When the interaction ends, the UI fades back in, the osawari object is
                        // destroyed and the same story player is reused for the after-story.
                        osawariController.Play(delegate {
                            storyPlayerController.FadeInUI(delegate {
                                DestroyOsawari();
                                storyPlayerController.Initialize(afterStory);
                                storyPlayerController.SetBackgroundArea(tutorialScenario.background, "normal");
                                storyPlayerController.SetBGMKey(BGMKey.Date);
                                storyPlayerController.Play(delegate {
                                        // The additional story runs as a coroutine because its
                                        // setup waits a frame between steps.
                                        StartCoroutine(PlayAdditionalStory(tutorialScenario.ReadAdditionalStory()));
                                }, null);
                            });
                        });
                    });
                }, null);
            });
        }

        private IEnumerator PlayAdditionalStory(Story story)
        {
            // Destroys the field's player. A local player replaces it, so the field keeps
            // referring to the destroyed object.
            Destroy(this.storyPlayerObject);

            GlobalMenuManager.Instance.FadeIn(1.0f, Color.white, null);

            var storyPlayerObject = InstantiateAsChild(this.storyPlayerPrefab);
            var additionalStoryPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();

            // One frame passes between creation, Initialize, background setup and Play.
            yield return null;

            additionalStoryPlayerController.Initialize(story);

            yield return null;

            // Uses background area 0 here, not the scenario's background.
            additionalStoryPlayerController.SetBackgroundArea(0, "normal");

            yield return null;

            additionalStoryPlayerController.Play(() => {
                            additionalStoryPlayerController.FadeOutUI(() => {
                                // The status is updated only after the fade to black. A
                                // half-second fade-in then starts, the report is recorded and the
                                // scene loads.
                                GlobalMenuManager.Instance.FadeOut(1.0f, () => {
                                    UserDataManager.Instance.UpdateTutorialStatus(TutorialStatus.Home1);
                                    GlobalMenuManager.Instance.FadeIn(0.5f, null);

                                    var tutorialReportStatusDao = new TutorialReportStatusDao();
                                    // The KPI track is sent only when MarkStatus returns true.
                                    if(tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.FirstBattleAfterStoryEnded)){
                                        KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstBattleAfterStoryEnded.ToString());
                                    }

                                    SceneManager.Instance.Load(SceneNames.GameStart);
                                });
                            });
            }, null);
        }

        private void CreateOsawari()
        {
            // Any earlier osawari object is destroyed first, so at most one exists.
            if(osawariObject != null){
                Destroy(osawariObject);
            }
            osawariObject = InstantiateAsChild(this.osawariPrefab);
            osawariController = osawariObject.GetComponent<DateOsawariController>();
        }

        /// <summary>
        /// おさわりの破棄
        /// </summary>
        private void DestroyOsawari()
        {
            // The fields are not cleared here, so osawariController still refers to the destroyed
            // object's component.
            if(osawariObject != null){
                Destroy(osawariObject);
            }
        }

        /// <summary>
        /// ストーリープレイヤーの生成
        /// </summary>
        private void CreateStoryPlayer()
        {
            // Destroys the previous player so that only one story player is kept in the field.
            if(storyPlayerObject != null){
                Destroy(storyPlayerObject);
            }
            storyPlayerObject = InstantiateAsChild(this.storyPlayerPrefab);
            storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();
        }
    }
}
