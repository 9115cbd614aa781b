/*
 * Provides the shared coroutine building blocks that tutorial controllers chain together: story
 * talks, tap-limited overlays, passive mask overlays, emphasis frames and the final status update
 * with scene change. Talks and limited taps block until the player finishes, polling once per
 * frame a flag that a completion or close callback sets. Overlays and frames return after one
 * frame and hand their controller to the caller through a callback. Camera depths order the layers
 * so story, limited tap and emphasis frame draw in rising order above the global menu.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.User;
using UnityEngine;
using UnityEngine.UI;
using TutorialStatus = Selririx.Moefan.Models.Entities.User.TutorialStatus;

namespace Selririx.Moefan.Controllers.Tutorial
{
    /**
     * チュートリアルシンプルコントローラー
     */
    public class TutorialSimpleController : SelririxMonoBehaviour
    {
        public GameObject storyPlayerPrefab;
        public GameObject limitedTapOverlayPrefab;
        public GameObject emphaticFrameOverlayPrefab;
        /// <summary>
        /// Rising values: limited taps (101) sit above the story player (100), and emphasis frames
        /// (102) sit above both.
        /// </summary>
        protected readonly int globalMenuCameraDepth = 99;
        protected readonly int storyPlayerCameraDepth = 100;
        protected readonly int limitedTapCameraDepth = 101;
        protected readonly int emphaticCameraDepth = 102;
        private GlobalMenuTutorialContainer _container;

        /// <summary>
        /// Fetched from the GlobalMenuManager on first read and cached; a null result is not
        /// cached, so the next read asks again.
        /// </summary>
        protected GlobalMenuTutorialContainer container
        {
            get { return _container ?? (_container = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.GetGlobalMenuTutorialContainer()); }
        }

        /// <summary>
        /// Yields a single frame and does nothing else.
        /// </summary>
        protected IEnumerator Init()
        {
            yield return null;
        }
        
        /**
         * 会話を開始
         * 
         * @param storyPath ストーリーファイルのパス
         * @param willBeDestroyed このメソッドの中で削除するかどうか
         */
        protected IEnumerator StartTalk(string storyPath, 
            bool willBeDestroyed = true, 
            System.Action<Story.Command> nextCommandAction = null, 
            System.Func<Story, Story> storyFilter = null,
            bool destroy = true)
        {
            // Set by Play's completion callback; the loop below polls it each frame, so the
            // coroutine never ends if the story never reports completion.
            var isFinished = false;

            // Story取得
            var story = ApplicationSelririxMonoBehaviour<TutorialResourceManager>.Instance.LoadStory(storyPath);

            if (storyFilter != null)
            {
                // The filter may return a different Story instance; its result replaces the loaded
                // one.
                story = storyFilter(story);
            }

            // ストーリーをトーク用に表示
            var storyPlayerGameObject = InstantiateAsChild(storyPlayerPrefab);
            var storyPlayerController = storyPlayerGameObject.GetComponent<StoryPlayerController>();
            // Placed at x = -2000 with storyPlayerCameraDepth, above the global menu value and
            // below limited taps.
            storyPlayerController.Initialize(story, new Vector3(-2000, 0f, 0f), storyPlayerCameraDepth);
            storyPlayerController.Play(() => isFinished = true, nextCommandAction);

            while (!isFinished)
            {
                yield return new WaitForEndOfFrame();
            }
            
            // With the default arguments the player is destroyed. Passing destroy false keeps the
            // object but hides it, fading its UI out before deactivating it. Passing
            // willBeDestroyed false leaves it fully on screen.
            if (willBeDestroyed)
            {
                if (destroy)
                {
                    Destroy(storyPlayerController.gameObject);
                }
                else
                {
                    storyPlayerController.SetDisplay(false, false);
                    storyPlayerController.FadeOutUI(() =>
                    {
                        storyPlayerController.SetUIActive(false);
                    });
                }
            }
        }

        /**
         * 限定的操作の表示を開始
         */
        protected IEnumerator StartLimitedTap(GameObject gameObject,
            Button button,
            System.Action<LimitedTapOverlayController> onInitialize = null)
        {
            var isFinished = false;
            
            // Instantiated without a parent, unlike the story player.
            var controller = Instantiate(limitedTapOverlayPrefab).GetComponent<LimitedTapOverlayController>();
            
            // A supplied onInitialize replaces all three defaults, so callers must set black
            // board, arrow and click pass-through themselves if they want them.
            if (onInitialize != null)
            {
                onInitialize(controller);
            }
            else
            {
                controller.ShowBlackBoard = true;
                controller.ShowArrowPosition = ArrowPosition.Bottom;
                controller.CanInvokeOriginalButtonClick = true;                
            }
            // Subscribed after onInitialize, so handlers added there run before this one when the
            // overlay closes.
            controller.onClose += () => isFinished = true;
            controller.SetCameraDepth(limitedTapCameraDepth);
            controller.Show(gameObject, button);

            while (!isFinished)
            {
                yield return new WaitForEndOfFrame();
            }
        }

        /**
         * 限定的操作の表示を開始
         */
        protected IEnumerator StartLimitedTapLazily(System.Func<GameObject> gameObject,
            System.Func<Button> button,
            System.Action<LimitedTapOverlayController> onInitialize = null)
        {
            // The target and button funcs run only on the first MoveNext, i.e. when a chain
            // reaches this step, not when the coroutine is created; each value the inner coroutine
            // yields is forwarded unchanged.
            var inner = StartLimitedTap(gameObject(), button(), onInitialize);
            while (inner.MoveNext())
            {
                yield return inner.Current;
            }
        }

        /**
         * 強調させる枠の表示を開始
         */
        protected IEnumerator StartEmphaticFrame(RectTransform rect,
            System.Action<EmphaticFrameController> onShowAfter = null)
        {
            // Does not wait: the frame stays up after the coroutine ends, and only onShowAfter
            // hands the controller to the caller for closing later.
            var controller = Instantiate(emphaticFrameOverlayPrefab).GetComponent<EmphaticFrameController>();
            controller.SetCameraDepth(emphaticCameraDepth);
            controller.Show(rect, false);

            if (onShowAfter != null)
            {
                onShowAfter(controller);
            }
            yield return null;
        }

        /**
         * 強調させる枠の表示を開始
         */
        protected IEnumerator StartEmphaticFrameLazily(System.Func<RectTransform> rect,
            System.Action<EmphaticFrameController> onShowAfter = null)
        {
            // Reads the rect only when this step starts, as StartLimitedTapLazily does.
            var inner = StartEmphaticFrame(rect(), onShowAfter);
            while (inner.MoveNext())
            {
                yield return inner.Current;
            }
        }
        
        /// <summary>
        /// Shows a passive mask at depth 0 with no arrow and the original button click blocked,
        /// then continues after one frame. Nothing here closes it, so the caller must keep the
        /// controller passed to onShowAfter and close it.
        /// </summary>
        protected IEnumerator StartOverlay(System.Func<GameObject> gameObject,
            System.Action<LimitedTapOverlayController> onShowAfter = null)
        {
            var controller = Instantiate(limitedTapOverlayPrefab).GetComponent<LimitedTapOverlayController>();
            controller.ShowBlackBoard = true;
            controller.ShowArrowPosition = ArrowPosition.None;
            controller.CanInvokeOriginalButtonClick = false;
            controller.SetCameraDepth(0f);
            controller.Show(gameObject());

            if (onShowAfter != null)
            {
                onShowAfter(controller);
            }
            yield return null;
        }

        /// <summary>
        /// Same as the func overload, but it targets an explicit button and disables the overlay's
        /// close button.
        /// </summary>
        protected IEnumerator StartOverlay(GameObject gameObject,
            Button button,            
            System.Action<LimitedTapOverlayController> onShowAfter = null)
        {
            var controller = Instantiate(limitedTapOverlayPrefab).GetComponent<LimitedTapOverlayController>();
            controller.ShowBlackBoard = true;
            controller.ShowArrowPosition = ArrowPosition.None;
            controller.CanInvokeOriginalButtonClick = false;
            controller.SetCameraDepth(0f);
            controller.Show(gameObject, button);
            controller.SetCloseButtonDisable();

            if (onShowAfter != null)
            {
                onShowAfter(controller);
            }
            yield return null;
        }
        
        /**
         * チュートリアルの終了
         * 
         * @param newStage 次に進めるステージ
         * @param nextScene 遷移先のシーン
         */
        protected IEnumerator StartEnd(TutorialStatus newStage, SceneNames nextScene)
        {
            // Wraps GoEnd so it can sit in a coroutine chain; it yields once after starting the
            // change.
            GoEnd(newStage, nextScene);
            yield return null;
        }

        /**
         * チュートリアルの終了
         * 
         * @param newStage 次に進めるステージ
         * @param nextScene 遷移先のシーン
         */
        protected void GoEnd(TutorialStatus newStage, SceneNames nextScene)
        {
            ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(newStage);
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(nextScene);
        }
    }
}
