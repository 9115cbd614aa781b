/*
 * Base class for battle tutorial stages. It gives default battle hooks that do nothing, helpers
 * that play story JSON, highlight scene objects and find enemy objects by tag, and the events
 * through which a stage tells its controller that free play or its end has come. Every asset path
 * is built from the stage that GetCurrentTutorialStage returns, so subclasses only choose file
 * names. Story coroutines and their ended callbacks are pushed onto the battle effect queue
 * through EffectUtils.Exec instead of being run directly.
 */
using System;
using System.Collections;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.User;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Battle;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;
using TutorialStatus = Selririx.Moefan.Models.Entities.User.TutorialStatus;

namespace Selririx.Moefan.Controllers.Tutorial.Battle
{
    public abstract class BattleTutorialStrategy : Framework.SelririxMonoBehaviour
    {
        public GameObject storyPlayerPrefab;
        public GameObject limitedTapOverlayPrefab;
        public GameObject emphaticFrameOverlayPrefab;

        /// <summary>
        /// These multicast events are filled through the Add methods and raised only by OnFreePlay
        /// and MarkTutorialStageEnd.
        /// </summary>
        private event Action onFreePlayListener;
        private event Action<TutorialStatus> onTutorialEndedListener;

        public virtual Option<QuestTransaction> GetTutorialBattleScript()
        {
            // Loads Jsons/Tutorial/<stage>/Battle. Resources.Load returns null when no such asset
            // exists, so the text read below needs the asset present.
            var textAsset = ReadTextAssetByName("Battle");
            var tutorialTransaction = JsonReader.Deserialize<QuestTransaction>(textAsset.text);
            // The deserialized transaction is given the current user object, replacing whatever
            // user the JSON held.
            tutorialTransaction.user = UserDataManager.Instance.CurrentUser;
            return new Some<QuestTransaction>(tutorialTransaction);
        }

        public virtual Option<QuestFinishResult> GetQuestFinishResult()
        {
            return new None<QuestFinishResult>();
        }

        public virtual bool UseBossEncounterEffect()
        {
            return true;
        }

        public virtual void OnBattleStartBefore()
        {
        }

        public virtual void OnBattleStartAfter()
        {
        }

        public virtual void OnActionBefore(ActionResult actionResult)
        {
        }

        public virtual void OnActionAfter(ActionResult actionResult)
        {
        }

        public virtual void OnStartClearEffect()
        {
        }

        public virtual void OnFinishedClearEffect()
        {
        }

        public void AddOnFreePlayListener(Action onFreePlayListener)
        {
            this.onFreePlayListener += onFreePlayListener;
        }

        public void AddOnTutorialEndedListener(Action<TutorialStatus> onTutorialEndedListener) 
        {
            this.onTutorialEndedListener += onTutorialEndedListener;
        }

        /// <summary>
        /// The action is called here only to create the enumerator. Its body runs when the effect
        /// queue steps it.
        /// </summary>
        protected void Exec(Func<IEnumerator> action)
        {
            BattleEffectManager.Instance.AddEffect(EffectUtils.Exec(action()));
        }

        protected void OnFreePlay()
        {
            if(onFreePlayListener != null){
                onFreePlayListener();
            }
        }

        /// <summary>
        /// Records FirstBattleEnded and sends the KPI track only when MarkStatus returns true, then
        /// passes this stage to the ended listeners.
        /// </summary>
        protected void MarkTutorialStageEnd()
        {
            var tutorialReportStatusDao = new TutorialReportStatusDao();
            if(tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.FirstBattleEnded)){
                KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstBattleEnded.ToString());
            }

            if(onTutorialEndedListener != null){
                onTutorialEndedListener(GetCurrentTutorialStage());
            }
        }

        /// <summary>
        /// Starts a one-second fade to black and yields each frame until its completion runs. The
        /// callback is invoked before the flag clears, so a caller yielding on this coroutine sees
        /// the callback's effects.
        /// </summary>
        protected IEnumerator FadeOut(Action callback)
        {
            var nowPlaying = true;
            GlobalMenuManager.Instance.FadeOut(1f, Color.black, () => {
                callback.Invoke();
                nowPlaying = false;
            });

            while(nowPlaying){
                yield return null;
            }
        }

        /// <summary>
        /// Plays one story in a new player object that is destroyed when playback finishes. The
        /// loop keeps the coroutine alive until then.
        /// </summary>
        protected IEnumerator OpenStoryPlayer(string storyName, Func<IEnumerator> playEndedCallback)
        {
            var storyPlayerObject = Instantiate(storyPlayerPrefab) as GameObject;

            var textAsset = ReadTextAssetByName(storyName);
            var story = JsonReader.Deserialize<Story>(textAsset.text);

            var nowPlaying = true;
            var storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();
            storyPlayerController.Initialize(story, new Vector3(0f, 0f, -28f), 10f);
            storyPlayerController.Play(() => {
                nowPlaying = false;
                DestroyObject(storyPlayerObject);
            }, null);

            while(nowPlaying){
                yield return null;
            }

            // The ended callback is queued as a separate effect instead of being run inline.
            BattleEffectManager.Instance.AddEffect(EffectUtils.Exec(playEndedCallback()));
        }

        /// <summary>
        /// Plays stories in turn and asks nextStoryCallback for the next name after each one. Some
        /// continues and None stops. Example: answers B, then None, starting from A, play A and B
        /// and then queue playEndedCallback.
        /// </summary>
        protected IEnumerator OpenSequentialStoryPlayer(string storyName, Func<Option<string>> nextStoryCallback, Func<IEnumerator> playEndedCallback)
        {
            var storyPlayerObject = Instantiate(storyPlayerPrefab) as GameObject;
            var storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();

            var currentStoryName = storyName;
            var seq = true;
            // Each story gets a new player object. The one made before the loop and each earlier
            // one are destroyed first.
            while(seq){
                // This is also true at entry when storyName is null, which plays nothing and goes
                // straight to queuing the ended callback.
                if(currentStoryName == null){
                    seq = false;
                    DestroyObject(storyPlayerObject);
                    continue;
                }

                DestroyObject(storyPlayerObject);
                storyPlayerObject = Instantiate(storyPlayerPrefab) as GameObject;
                storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();

                var nowPlaying = true;
                var textAsset = ReadTextAssetByName(currentStoryName);
                var story = JsonReader.Deserialize<Story>(textAsset.text);
                storyPlayerController.Initialize(story, new Vector3(0f, 0f, -28f), 10f);
                storyPlayerController.Play(() => {
                    nowPlaying = false;
                }, null);

                while(nowPlaying){
                    yield return null;
                }

                // The callback runs only after the story ends, so its side effects fall between
                // stories.
                var nextStory = nextStoryCallback();
                if(nextStory.IsDefined()){
                    currentStoryName = nextStory.Get();
                }else{
                    currentStoryName = null;
                }
            }


            BattleEffectManager.Instance.AddEffect(EffectUtils.Exec(playEndedCallback()));
        }

        protected EmphaticFrameController ShowEmphaticFrame(RectTransform rect, Vector2 adjustedSize)
        {
            var emphaticFrameObject = Instantiate(emphaticFrameOverlayPrefab) as GameObject;
            var emphaticFrameController = emphaticFrameObject.GetComponent<EmphaticFrameController>();

            emphaticFrameController.SetCameraDepth(101f);
            emphaticFrameController.adjustedSize = adjustedSize;
            emphaticFrameController.Show(rect, true);
            return emphaticFrameController;
        }

        /// <summary>
        /// A one-frame coroutine for places that need a Func&lt;IEnumerator&gt; callback with no
        /// work.
        /// </summary>
        protected IEnumerator DoNothing()
        {
            yield return null;
        }

        public abstract TutorialStatus GetCurrentTutorialStage();

        protected TextAsset ReadTextAssetByName(string name)
        {
            var stage = GetCurrentTutorialStage();
            // Example: stage Battle3 with name Explain2 loads Jsons/Tutorial/Battle3/Explain2 from
            // Resources.
            return Resources.Load<TextAsset>("Jsons/Tutorial/{0}/{1}".Formats(stage.ToString(), name));
        }

        protected void GoToNextScene()
        {
            AudioManager.Stop();
            SceneManager.Instance.Load(SceneNames.GameStart);
        }

        /// <summary>
        /// Opens a tap-limiting overlay over obj and returns it for the caller to close. Passing
        /// showBlackBoard false drops the dark backdrop. Passing ignoreRaycast true disables the
        /// overlay's GraphicRaycaster so its UI takes no clicks.
        /// </summary>
        protected LimitedTapOverlayController OverlayObject(GameObject obj, bool showBlackBoard = true, bool ignoreRaycast = false)
        {
            var limitedTapOverlayObj = Instantiate(limitedTapOverlayPrefab) as GameObject;
            var limitedTapOverlayController = limitedTapOverlayObj.GetComponent<LimitedTapOverlayController>();

            limitedTapOverlayController.SetCameraDepth(0);
            limitedTapOverlayController.ShowArrowPosition = ArrowPosition.None;
            limitedTapOverlayController.ShowBlackBoard = showBlackBoard;
            limitedTapOverlayController.Show(obj);
            limitedTapOverlayObj.GetComponentInChildren<GraphicRaycaster>().enabled = !ignoreRaycast;
            return limitedTapOverlayController;
        }

        /// <summary>
        /// Each tag lookup returns one active object with the tag, or null when none is found.
        /// </summary>
        protected GameObject GetEnemyMonsterLayout()
        {
            return GameObject.FindGameObjectWithTag("EnemyMonsterLayout");
        }

        protected GameObject GetEnemyMonster()
        {
            return GameObject.FindGameObjectWithTag("EnemyMonster");
        }

        protected GameObject GetEnemyMonsterCharacter()
        {
            return GameObject.FindGameObjectWithTag("EnemyMonsterCharacter");
        }

        protected GameObject GetEnemyMonsterLifeGauge()
        {
            return GameObject.FindGameObjectWithTag("EnemyMonsterLifeGauge");
        }
    }
}
