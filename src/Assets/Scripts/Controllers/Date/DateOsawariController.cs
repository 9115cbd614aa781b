/*
 * Runs one touch-interaction session for a character from Play until the finish callback.
 * Initialize stores the character, the data and the monster, places the camera and the character,
 * and fills the love gauge UI. Play then starts the session at once for the Nadenade kind, or
 * after a zoom-in tween for other kinds. Gesture callbacks from the touch controller raise the
 * love gauge, and a full gauge advances the stage through StageChangeAction, which shows speech,
 * swaps gauge sprites, zooms and at the end calls Finish. The touchActive, speaking, faceDragging
 * and bustReaction flags are shared between the handlers and two polling coroutines, so Initialize
 * must run before Play.
 */
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Services.DateTransactionService;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.ImageEffects;
using Selririx.Moefan.Views.Tween.Animation.Impl;
using Selririx.Moefan.Views.Tween.Player;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date
{
    /// <summary>
    /// The session state (stage, flags, gauge range) lives here; the touch controller reports
    /// gestures through the six handlers assigned in InitializeTouchController.
    /// </summary>
    public class DateOsawariController : SelririxMonoBehaviour
    {
        // 感情のアニメーション間隔秒数
        public float emoteAnimationIntervalTime = 3f;

        // カメラ
        public Camera osawariCamera = null;

        // UIをまとめたキャンパス
        public GameObject mainCanvas = null;

        // 背景画像格納先（ズームイン・ズームアウト対象のため）
        public GameObject osawariBackgroundImage = null;

        // 背景フェード画像格納先
        public GameObject osawariBackgroundFadeImage = null;

        // なでなで用チュートリアル手
        public DateOsawariTutorialHandController tutorialHand = null;

        // ハート情報の親
        public GameObject loveInfo = null;

        // ハートゲージスライダーコンポーネント
        public Slider loveSlider = null;

        // モンスター名テキストコンポーネント
        public Text monsterNameText = null;

        // 愛情度マークのイメージ
        public Image heartGaugeImage = null;

        // 愛情度マークのテキスト
        public Text heartGaugeText = null;

        // 愛情度マークLv2のイメージ
        public Sprite heartGaugeLv2Image = null;

        // 愛情度マークLv3のイメージ
        public Sprite heartGaugeLv3Image = null;

        // お触り操作制御用のコントローラー
        public DateOsawariTouchController osawariTouchController = null;

        // セリフを表示するコンポーネント
        public TalkBalloonController talkBalloonController = null;

        // ステージアップで流すSEの一覧
        public SEKey[] osawariStageUp = null;

        // タップ時に流すSE
        public SEKey osawariClick = 0;

        // スワイプ時に流すSE
        public SEKey osawariSwipe = 0;

        // バスト強調時に流すSE
        public SEKey osawariBustClick = 0;

        // ズームイン・ズームアウトのキー付きデータが格納されているデータ格納先
        public GameObject emoteCharacterAnimationContainer = null;

        // ズームイン・ズームアウトのキー付きデータが格納されているデータ格納先
        public GameObject touchPanelAnimationContainer = null;

        // ズームイン・ズームアウトのキー付きデータが格納されているデータ格納先
        public GameObject osawariAnimationContainer = null;

        // 背景のパーティクル
        public ParticleSystem backgroundBubble = null;

        // ステージ変更時のハート
        public ParticleSystem stageChangeHeart = null;

        // タッチ時のハート
        public ParticleSystem touchHeart = null;

        // ステージクリア時のキラキラエフェクト
        public ParticleSystem sparkls = null;

        // 指の動きに合わせたパーティクル
        public ParticleSystem swipeRipple = null;

        // 感情キャラのFBX
        private GameObject emoteCharacter;

        // 感情キャラの制御コンポーネント
        private EmotePlayer emotePlayer;
        // 感情キャラの初期座標
        private Vector3 startEmotePosition;

        // 初期のカメラの深度。
        private float defaultCameraDepth;

        // 現在のお触りステージ
        private int currentStage;

        // セリフ表示中かどうか
        private bool speaking;

        // 愛情度のマックス
        private float loveMaxValue = 100f;

        // 愛情度の最大値
        private float osawariLoveMax;

        // スワイプで加算する愛情度
        public float swipeAddLoveValue = 0.25f;

        // タップで加算する愛情度
        public float tapAddLoveValue = 8f;

        // 顔ドラッグ中かどうか
        private bool faceDragging;

        // お触りができるかどうか
        private bool touchActive;

        // 最後にタイムラインで再生した時間
        private float lastTimelinePlayTime;

        // ニュートラルのタイムラインは時限で変化するため、ラベルをいじる
        private string neutralTimeLineLabel;

        // 終了時呼び出し処理
        private Action onFinishHandler;

        // ニュートラルのタイムラインラベル
        private string firstNeutralTimeLineLabel = "ニュートラル";

        // ニュートラルのタイムラインラベル
        private string secondNeutralTimeLineLabel = "ニュートラル2";

        // ニュートラルのタイムラインラベル
        private string thirdNeutralTimeLineLabel = "ニュートラル3";

        // UIのTween実行用
        private BasicTweenPlayer tweenPlayer;

        // おさわりデータ
        private OsawariJson osawariJson;

        // モンスターデータ
        private Monster monster;

        // 背景イメージ
        private Sprite backgroundSprite;

        /// <summary>
        /// Used as the controller position by the Initialize overload that takes only a background
        /// sprite.
        /// </summary>
        private Vector3 defaultPosition = new Vector3(0, 0, 0);
        // 設定取得dao
        private ConfigurationDao configurationDao;

        // バストに反応があったか
        private bool bustReaction;

        /// <summary>
        /// Clears the gauge and labels so nothing stale shows before Initialize fills them; the dao
        /// created here is read later by BustReactionWatchLoop.
        /// </summary>
        private void Awake()
        {
            loveInfo.SetActive(false);
            loveSlider.value = 0f;
            loveSlider.minValue = 0f;
            loveSlider.maxValue = 0f;
            monsterNameText.text = string.Empty;
            heartGaugeImage.overrideSprite = null;
            heartGaugeText.text = string.Empty;
            configurationDao = new ConfigurationDao();
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="emoteCharacter">感情キャラのFBX</param>
        /// <param name="osawariJson">おさわりデータ</param>
        /// <param name="monster">モンスターデータ</param>
        public void Initialize(GameObject emoteCharacter, OsawariJson osawariJson, Monster monster)
        {
            // Passes a null sprite, so InitializeBackground leaves the background image as it is
            // in the scene.
            Initialize(emoteCharacter, osawariJson, monster, null);
        }
        
        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="emoteCharacter">感情キャラのFBX</param>
        /// <param name="osawariJson">おさわりデータ</param>
        /// <param name="monster">モンスターデータ</param>
        /// <param name="position">カメラとキャラクターの位置</param>
        public void Initialize(GameObject emoteCharacter, OsawariJson osawariJson, Monster monster, Vector3 position, float cameraDepth)
        {
            // Same null-sprite path, but with an explicit position and camera depth.
            Initialize(emoteCharacter, osawariJson, monster, null, position, cameraDepth);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="emoteCharacter">感情キャラのFBX</param>
        /// <param name="osawariJson">おさわりデータ</param>
        /// <param name="monster">モンスターデータ</param>
        public void Initialize(GameObject emoteCharacter, OsawariJson osawariJson, Monster monster, Sprite backgroundSprite)
        {
            // Falls back to the origin position and the stored default depth.
            Initialize(emoteCharacter, osawariJson, monster, backgroundSprite, defaultPosition, defaultCameraDepth);
        }

        /// <summary>
        /// 初期化処理
        /// </summary>
        /// <param name="emoteCharacter">感情キャラのFBX</param>
        /// <param name="osawariJson">おさわりデータ</param>
        /// <param name="monster">モンスターデータ</param>
        public void Initialize(GameObject emoteCharacter, OsawariJson osawariJson, Monster monster, Sprite backgroundSprite, Vector3 position, float cameraDepth)
        {
            this.emoteCharacter = emoteCharacter;
            this.osawariJson = osawariJson;
            this.monster = monster;
            this.backgroundSprite = backgroundSprite;

            osawariCamera.enabled = true;
            osawariCamera.depth = cameraDepth;

            // Moves this controller first, because the character position below is derived from
            // it.
            transform.position = position;
            emotePlayer = this.emoteCharacter.GetComponent<EmotePlayer>();
            // Saved before the character is moved so that Finish can put it back.
            startEmotePosition = emotePlayer.transform.position;

            // このエフェクトはZ軸の位置によって変化するため調整が必要
            Vector3 effectPosition = new Vector3(transform.position.x, transform.position.y + emotePlayer.transform.localPosition.y, transform.position.z - 1);
            // Example: controller at (2, 0, 5) with character local y 1.5 gives (2, 1.5, 4).
            emotePlayer.transform.position = effectPosition;

            // Must follow the field assignments above, because it reads monster and osawariJson.
            InitializeLoveInfo();
        }

        public void ChangeFirstNeutralTimeLineLable(string label)
        {
            // Takes effect only if called before Play, because InitializeNeutralTimeLine copies
            // this label once.
            firstNeutralTimeLineLabel = label;
        }

        // なでなでかどうか
        private bool IsNadenade()
        {
            // Nadenade selects the short path in Play, a hidden gauge and an immediate finish
            // without fade.
            return osawariJson.GetKind() == OsawariJson.Kind.Nadenade;
        }

        // 愛情度情報の初期化
        private void InitializeLoveInfo()
        {
            // Uses the stored "OsawariLoveMax" value when present, otherwise the current
            // loveMaxValue of 100, which then becomes the gauge maximum for every later update.
            osawariLoveMax = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<float>("OsawariLoveMax").GetOrElse(loveMaxValue);
            loveMaxValue = osawariLoveMax;

            // The gauge starts empty, so the text reads "00".
            UpdateLoveInfo(0f, 0f, loveMaxValue);
            monsterNameText.text = monster.name;
            heartGaugeImage.overrideSprite = null;

            loveInfo.SetActive(true);

            // For Nadenade the gauge is hidden again; the love value is still tracked and still
            // drives stages.
            if (IsNadenade())
            {
                loveInfo.SetActive(false);
            }
        }

        // 愛情度情報の更新
        private void UpdateLoveInfo(float value, float minValue, float maxValue)
        {
            loveSlider.value = value;
            loveSlider.minValue = minValue;
            loveSlider.maxValue = maxValue;
            // Shows the fill as a two-digit percentage: 8 of 100 gives "08", 0.25 of 100 rounds to
            // "00", and a full gauge gives "100".
            heartGaugeText.text = string.Format("{0:00}", loveSlider.value / loveSlider.maxValue * 100);
        }

        // OSAWARIで設定されたジェッションコールバックの設定
        private void InitializeTouchController()
        {
            // Every gesture path enters this class through these handlers; assigning them before
            // Initialize keeps the setup in one place.
            osawariTouchController.OnCharacterClickHandler = CharacterClickAction;
            osawariTouchController.OnCharacterDragHandler = CharacterDragAction;
            osawariTouchController.OnCharacterDragEnterHandler = CharacterDragEnterAction;
            osawariTouchController.OnCharacterDragExitHandler = CharacterDragExitAction;
            osawariTouchController.OnCharacterDragStartHandler = CharacterDragStartAction;
            osawariTouchController.OnCharacterDragStopHandler = CharacterDragStopAction;
            // The touch areas come from the data, so the face/bust/all positions passed to the
            // handlers follow osawariJson.
            osawariTouchController.Initialize(osawariJson.character.touchRect);
        }

        // ニュートラルのタイムラインを初期化する
        private void InitializeNeutralTimeLine()
        {
            // neutralTimeLineLabel is what the character returns to after each speech ends; stages
            // 2 and 3 replace it.
            neutralTimeLineLabel = firstNeutralTimeLineLabel;
            emotePlayer.mainTimelineLabel = neutralTimeLineLabel;
            emotePlayer.diffTimelineLabel = "待機おさわり";
            // Starts the difference timeline at ratio 0; FaceDragWatchLoop raises it to 1 while
            // the face is dragged.
            emotePlayer.SetTimelineBlendRatio("待機おさわり", 0f, 0f, 0f, false);
        }

        private void InitializeBackground()
        {
            // With no sprite the background object keeps its scene state.
            if (this.backgroundSprite != null)
            {
                var image = osawariBackgroundImage.GetComponent<Image>();
                image.sprite = this.backgroundSprite;
                osawariBackgroundImage.SetActive(true);
            }
        }

        private void InitializeBackgroundFade()
        {
            // The fade image must be active so that ZoomUpForFinish can fade it out.
            osawariBackgroundFadeImage.SetActive(true);
        }

        /// <summary>
        /// おさわり演出を再生する。
        /// </summary>
        /// <param name="callback">コールバック</param>
        public void Play(Action callback)
        {
            InitializeBackground();
            InitializeBackgroundFade();

            // Nadenade skips the zoom-in and starts accepting touches immediately.
            if (IsNadenade())
            {
                tweenPlayer = GetComponent<BasicTweenPlayer>();
                InitializeTouchController();
                InitializeNeutralTimeLine();
                touchActive = true;

                StageChangeAction(1);

                onFinishHandler = callback;
                // Only this branch positions the tutorial hand, using the face rectangle's y from
                // the data.
                tutorialHand.Initialize(osawariJson.character.touchRect.face.y);
                tutorialHand.Move();
                // Both coroutines loop for as long as this component runs them; they poll the
                // flags set by the handlers.
                StartCoroutine(FaceDragWatchLoop());
                StartCoroutine(BustReactionWatchLoop());

                return;
            }

            // ズームインアニメーションの最終位置を再計算する。
            var zoomInP = emoteCharacterAnimationContainer.FindComponent<CanvasRelativePositionAddCurveTween>(c => c.group == "ZoomIn");
            // The zoom-in end point comes from the data's zoomInMoveY, set before the tween plays.
            zoomInP.position = new Vector2(0f, osawariJson.character.position.zoomInMoveY);

            // ズーム時に被写界深度をonにする
            SoftFocus softFocus = osawariCamera.GetComponent<SoftFocus>();
            if (softFocus != null)
            {
                // The camera may lack SoftFocus; then the zoom plays without it.
                softFocus.focus = true;
            }

            // 背景のズームイン再生
            BasicTweenPlayer.PlayProperty bgZoomIn = new BasicTweenPlayer.PlayProperty();
            bgZoomIn.Group = "ZoomIn";
            bgZoomIn.Target = osawariBackgroundImage;
            bgZoomIn.AnimationContainer = osawariAnimationContainer;

            // 感情キャラのズームイン再生
            BasicTweenPlayer.PlayProperty emoteZoomIn = new BasicTweenPlayer.PlayProperty();
            emoteZoomIn.Group = "ZoomIn";
            emoteZoomIn.Target = emoteCharacter;
            emoteZoomIn.AnimationContainer = emoteCharacterAnimationContainer;
            // Touch stays disabled until the character zoom-in completes, so gestures during the
            // zoom are ignored by the touchActive checks.
            emoteZoomIn.Callback = () =>
            {
                backgroundBubble.Play();
                SetUIActive(true);
                InitializeTouchController();
                InitializeNeutralTimeLine();
                touchActive = true;               

                StageChangeAction(1);

                onFinishHandler = callback;
                tutorialHand.Move();
                StartCoroutine(FaceDragWatchLoop());
                StartCoroutine(BustReactionWatchLoop());
            };

            tweenPlayer = GetComponent<BasicTweenPlayer>();
            // Both tweens start together; only the character tween carries the start callback.
            tweenPlayer.Play(emoteZoomIn);
            tweenPlayer.Play(bgZoomIn);
        }

        /// <summary>
        /// キャラクターがドラッグ終了した時に呼ばれるハンドラ。
        /// </summary>
        /// <param name="position">ドラッグされた箇所</param>
        private void CharacterDragStopAction(DateOsawariTouchController.OsawariPosition position)
        {
            // No touchActive check here, so effects and the looped sound stop even after the
            // session has finished.
            touchHeart.Stop();
            swipeRipple.Stop();

            if (AudioManager.IsPlayingLoopedSE())
            {
                // Stops the swipe loop started by CharacterDragAction.
                AudioManager.StopLoopedSE(false);
            }
            FaceDragStop();
        }

        /// <summary>
        /// キャラクターがドラッグ開始した時に呼ばれるハンドラ。
        /// </summary>
        /// <param name="position">ドラッグされた箇所</param>
        private void CharacterDragStartAction(DateOsawariTouchController.OsawariPosition position)
        {
            // Touches before the zoom-in completes or after FinishContorl start no effects.
            if (!touchActive)
            {
                return;
            }

            touchHeart.Play();
            swipeRipple.Play();

            // Only the face position switches the character into its drag reaction.
            if (position == DateOsawariTouchController.OsawariPosition.Face)
            {
                FaceDragStart();
            }
        }

        /// <summary>
        /// ドラッグ中に箇所から出た時に呼ばれるハンドラ。
        /// </summary>
        /// <param name="position">ドラッグされた箇所</param>
        private void CharacterDragExitAction(DateOsawariTouchController.OsawariPosition position)
        {
            // Leaving the face always clears the flag, even when touch is inactive, so the drag
            // reaction cannot stay on.
            if (position == DateOsawariTouchController.OsawariPosition.Face)
            {
                FaceDragStop();
            }
        }

        /// <summary>
        /// ドラッグ中に箇所へ入った時に呼ばれるハンドラ。
        /// </summary>
        /// <param name="position">ドラッグされた箇所</param>
        private void CharacterDragEnterAction(DateOsawariTouchController.OsawariPosition position)
        {
            if (!touchActive)
            {
                return;
            }

            if (position == DateOsawariTouchController.OsawariPosition.Face)
            {
                FaceDragStart();
            }
        }

        /// <summary>
        /// 顔ドラッグ感情を見続ける
        /// </summary>
        private IEnumerator FaceDragWatchLoop() 
        {
            // Local copy of the last state handled, so the blend is changed only on a transition,
            // not every poll.
            var lastFaceDragging = false;

            while (true)
            {
                // Transitions are sampled every half second, so only the flag value at each sample
                // counts.
                if (lastFaceDragging != faceDragging)
                {
                    if (faceDragging)
                    {
                        emotePlayer.diffTimelineLabel = "待機おさわり";
                        emotePlayer.SetTimelineBlendRatio("待機おさわり", 1f, 20, 0.5f, false);
                    }
                    else
                    {
                        emotePlayer.SetTimelineBlendRatio("待機おさわり", 0f, 20, 0.5f, false);
                    }
                    lastFaceDragging = faceDragging;
                }

                // Half-second poll interval shared by both transitions.
                yield return new WaitForSeconds(0.5f);
            }
        }

        /// <summary>
        /// 顔ドラッグ開始の感情を出す
        /// </summary>
        private void FaceDragStart()
        {
            // Only sets the flag; FaceDragWatchLoop reads it and changes the timeline blend.
            if (!faceDragging)
            {
                faceDragging = true;
            }
        }

        /// <summary>
        /// 顔ドラッグ終了の感情を出す
        /// </summary>
        private void FaceDragStop()
        {
            // Cleared here and by FinishContorl, which hands the reverse blend to the watch loop.
            if (faceDragging)
            {
                faceDragging = false;
            }
        }

        /// <summary>
        /// バスト反応のリクエスト
        /// </summary>
        private void BustReactionRequest()
        {
            // Only a request; BustReactionWatchLoop plays the sound and timeline, so several
            // requests before it runs collapse into one.
            bustReaction = true;
        }

        private IEnumerator BustReactionWatchLoop()
        {
            // Configuration is loaded once; the loop condition keeps reading this same object.
            var config = configurationDao.LoadOrException(null);
            // When the setting is off at start, the loop body never runs and bust requests are
            // only recorded.
            while (config.emoteBustReactionActive)
            {
                if (bustReaction)
                {
                    AudioManager.PlayForSE(osawariBustClick);
                    emotePlayer.diffTimelineLabel = "ボヨヨンボヨヨン";
                    // Cleared before the wait, so requests made during the next second trigger one
                    // more reaction right after it.
                    bustReaction = false;

                    yield return new WaitForSeconds(1f);
                }
                else
                {
                    // Checks the flag once per frame while idle.
                    yield return new WaitForEndOfFrame();
                }
            }
        }

        /// <summary>
        /// キャラクタータップ時処理。
        /// </summary>
        private void CharacterClickAction(DateOsawariTouchController.OsawariPosition position)
        {
            // Taps outside the character do nothing.
            if (position == DateOsawariTouchController.OsawariPosition.Out)
            {
                return;
            }

            if (!touchActive)
            {
                return;
            }

            // A bust tap plays its sound through the watch loop; other taps play the click sound
            // here.
            if (position == DateOsawariTouchController.OsawariPosition.Bust)
            {
                BustReactionRequest();
            }
            else
            {
                AudioManager.PlayForSE(osawariClick);
            }

            // While a speech is shown, taps play sound but add no love.
            if (!speaking)
            {
                // Example with max 100 and tapAddLoveValue 8: the 13th tap reaches 104, which the
                // Slider clamps to 100, and the gauge is full.
                UpdateLoveInfo(loveSlider.value + tapAddLoveValue, 0f, loveMaxValue);
                // May advance the stage, which can start a speech or finish the session.
                ApplyCurrentStage();

                // Stage 4 has no reaction lists and FindOsawariAction throws for it, so the
                // handler stops here.
                if (currentStage >= 4)
                {
                    return;
                }

                // Rechecked because a stage change may have called FinishContorl.
                if (!touchActive)
                {
                    return;
                }

                // speaking is rechecked so a stage-entry speech started just above is not replaced
                // by a tap reaction.
                if (!speaking && osawariJson.word.reaction != null)
                {
                    // The position is never Out here, so only All, Face or Bust reach the lookup.
                    var reactionSet = FindOsawariReactionOperationSet(position);
                    // Picks a random line from the tap list for the current stage.
                    var action = FindOsawariAction(reactionSet.touch);
                    emotePlayer.mainTimelineLabel = action.timeLine;
                    TalkBalloonDisplay(action);
                }
            }
        }

        /// <summary>
        /// キャラクタードラッグ時処理。
        /// </summary>
        /// <param name="position">ドラッグされた箇所</param>
        private void CharacterDragAction(DateOsawariTouchController.OsawariPosition position)
        {
            if (position == DateOsawariTouchController.OsawariPosition.Out)
            {
                return;
            }

            if (!touchActive)
            {
                return;
            }

            if(position == DateOsawariTouchController.OsawariPosition.Bust)
            {
                BustReactionRequest();
            }

            // Starts the swipe sound once per drag; CharacterDragStopAction and FinishContorl stop
            // it.
            if (!AudioManager.IsPlayingLoopedSE())
            {
                AudioClip audioClip = ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(osawariSwipe);
                AudioManager.PlayForLoopSE(audioClip);
            }

            // Checked before adding love, so a stage advance happens on the drag event after the
            // gauge became full.
            ApplyCurrentStage();

            // Stage 4 has no reaction lists, so drags at that point add nothing.
            if (currentStage >= 4)
            {
                return;
            }

            // Rechecked because StageChangeAction may have disabled touch.
            if (!touchActive)
            {
                return;
            }

            // Drags add love even during a speech; with 0.25 per event and max 100, 400 drag
            // events fill the gauge.
            UpdateLoveInfo(loveSlider.value + swipeAddLoveValue, 0f, loveMaxValue);

            // Drag reactions are throttled: another starts only when no speech is shown and more
            // than emoteAnimationIntervalTime (3 seconds) has passed since the last timeline
            // change.
            if (!speaking && osawariJson.word.reaction != null && Time.time - lastTimelinePlayTime > emoteAnimationIntervalTime)
            {
                var reactionSet = FindOsawariReactionOperationSet(position);
                var action = FindOsawariAction(reactionSet.swipe);
                emotePlayer.mainTimelineLabel = action.timeLine;
                lastTimelinePlayTime = Time.time;
                TalkBalloonDisplay(action);
            }
        }

        private void ApplyCurrentStage()
        {
            // A full gauge moves one stage up; stages 2 and 3 then empty it again.
            if (loveSlider.value >= loveSlider.maxValue)
            {
                StageChangeAction(currentStage + 1);
            }
        }

        /// <summary>
        /// ステージ変更時処理。
        /// </summary>
        /// <param name="nextStage">ステージ</param>
        private void StageChangeAction(int nextStage)
        {
            // Set before the lookup, so FindOsawariAction uses the new stage even when the session
            // ends here.
            currentStage = nextStage;

            var action = FindStageEntryOsawariAction(nextStage);
            // With no entry speech for this stage the session either goes on silently or ends.
            if (action == null)
            {
                // A missing stage-1 entry only skips the opening speech; touches still work.
                if (nextStage < 2)
                {
                    return;
                }

                // A missing entry at stage 2 or higher ends the session at once with no speech.
                FinishContorl();
                Finish();
                return;
            }

            emotePlayer.mainTimelineLabel = action.timeLine;
            lastTimelinePlayTime = Time.time;

            // Looks ahead one stage to find out whether this stage is the last one in the data.
            var afterAction = FindStageEntryOsawariAction(nextStage + 1);
            // Example: with first and second entries only, reaching stage 2 finds no third entry,
            // so it speaks the second line and finishes without the stage-2 zoom or sprite change.
            if (afterAction == null && nextStage < 4)
            {
                // 次のステージが無い場合は、ここで演出を終了させる。
                // 演出終了前にお触り禁止を明示的にONにしておく。
                FinishContorl();

                Debug.Log("call talk");

                TalkBalloonDisplay(action, 2, false, () => {
                    Debug.Log("call finish");
                    Finish();
                });

                return;
            }

            // Stages 1 to 3 keep a null handler, so the speech end restores the neutral timeline.
            Action finishHandler = null;
            var displaySeconds = 2f;

            // The stage-2 and stage-3 cases run only when the data has an entry for the following
            // stage.
            switch (nextStage)
            {
                case 1:
                    break;

                case 2:
                    // Empties the gauge for the new stage and switches the neutral label used
                    // after speeches.
                    UpdateLoveInfo(0f, 0f, loveMaxValue);
                    heartGaugeImage.overrideSprite = heartGaugeLv2Image;

                    AudioManager.PlayForSE(osawariStageUp[0]);

                    neutralTimeLineLabel = secondNeutralTimeLineLabel;
                    stageChangeHeart.Play();

                    // ZoomUp reads currentStage, which is already 2 here.
                    ZoomUp();

                    break;

                case 3:
                    UpdateLoveInfo(0f, 0f, loveMaxValue);
                    heartGaugeImage.overrideSprite = heartGaugeLv3Image;

                    AudioManager.PlayForSE(osawariStageUp[1]);

                    neutralTimeLineLabel = thirdNeutralTimeLineLabel;
                    stageChangeHeart.Play();

                    ZoomUp();
                    break;

                // Stage 4 leaves the gauge full, disables touch and ends the session after a
                // 3-second speech.
                case 4:
                    AudioManager.PlayForSE(osawariStageUp[2]);

                    sparkls.Play();

                    FinishContorl();
                    ZoomUpForFinish();

                    displaySeconds = 3f;
                    finishHandler = () => {
                        Finish();
                    };
                    break;

                default:
                    break;
            }

            // Entry speeches are always shown on the right side, because random is false.
            TalkBalloonDisplay(action, displaySeconds, false, finishHandler);
        }

        /// <summary>
        /// 愛情度が最大に達して、ステージアップする際の処理。
        /// </summary>
        private void ZoomUp()
        {
            // Moves the character and the touch panel together so the touch areas stay over the
            // zoomed character.
            BasicTweenPlayer.PlayProperty emoteZoomIn = new BasicTweenPlayer.PlayProperty();
            emoteZoomIn.Group = "ZoomUp";
            emoteZoomIn.Target = emoteCharacter;
            emoteZoomIn.AnimationContainer = emoteCharacterAnimationContainer;

            BasicTweenPlayer.PlayProperty panelZoomIn = new BasicTweenPlayer.PlayProperty();
            panelZoomIn.Group = "ZoomUp";
            panelZoomIn.Target = osawariTouchController.gameObject;
            panelZoomIn.AnimationContainer = touchPanelAnimationContainer;

            // パネルは座標をベースにした相対位置となっているため、PanelPositionに変換する
            float worldDistance = osawariTouchController.transform.position.y - emoteCharacter.transform.position.y;
            // The y gap between panel and character, scaled by this factor, is added to the
            // panel's target position.
            float adjustValueByPanelDistance = worldDistance * 0.29999995f;

            // ズームインアニメーションの最終位置を再計算する。
            var zoomInP = emoteCharacterAnimationContainer.FindComponent<CanvasRelativePositionAddCurveTween>(c => c.group == "ZoomUp");
            var rate = 1f;
            // Stage 3 uses 1.3 times the data's zoomUpMoveY; stage 2 uses it as given.
            if (currentStage > 2)
            {
                rate = 1.3f; // 終盤ステージだとそのままだとなでなで位置が下になりすぎる
            }
            zoomInP.position = new Vector2(0f, osawariJson.character.position.zoomUpMoveY * rate);

            // パネルの再計算
            var panelP = touchPanelAnimationContainer.GetComponent<VectorMoveAddTween>();

            // Example: zoomUpMoveY 216 at stage 2 gives 216 / 108 = 2; with a gap of 1 the panel
            // target y is 2 + 0.3 = 2.3, and at stage 3 it is 280.8 / 108 + 0.3 = 2.9.
            panelP.position = new Vector3(0f, zoomInP.position.y / 108 + adjustValueByPanelDistance, 0f);

            tweenPlayer.Play(emoteZoomIn);
            tweenPlayer.Play(panelZoomIn);
        }

        /// <summary>
        /// 最終ステージに行った際の処理。
        /// </summary>
        private void ZoomUpForFinish()
        {
            // The last zoom also fades out the background fade image made active in Play.
            BasicTweenPlayer.PlayProperty fadeOut = new BasicTweenPlayer.PlayProperty();
            fadeOut.Group = "FadeOut";
            fadeOut.Target = osawariBackgroundFadeImage;
            fadeOut.AnimationContainer = osawariAnimationContainer;

            BasicTweenPlayer.PlayProperty emoteZoomIn = new BasicTweenPlayer.PlayProperty();
            emoteZoomIn.Group = "ZoomUpForFinish";
            emoteZoomIn.Target = emoteCharacter;
            emoteZoomIn.AnimationContainer = emoteCharacterAnimationContainer;

            BasicTweenPlayer.PlayProperty panelZoomIn = new BasicTweenPlayer.PlayProperty();
            panelZoomIn.Group = "ZoomUpForFinish";
            panelZoomIn.Target = osawariTouchController.gameObject;
            panelZoomIn.AnimationContainer = touchPanelAnimationContainer;

            // パネルは座標をベースにした相対位置となっているため、PanelPositionに変換する
            float worldDistance = osawariTouchController.transform.position.y - emoteCharacter.transform.position.y;
            float adjustValueByPanelDistance = worldDistance * 0.29999995f;

            // ズームインアニメーションの最終位置を再計算する。
            var zoomInP = emoteCharacterAnimationContainer.FindComponent<CanvasRelativePositionAddCurveTween>(c => c.group == "ZoomUpForFinish");

            // パネルの再計算
            var panelP = touchPanelAnimationContainer.GetComponent<VectorMoveAddTween>();

            // Unlike ZoomUp, the character target is taken as stored in the tween, not recomputed
            // from the data; the panel follows it with the same conversion.
            panelP.position = new Vector3(0f, zoomInP.position.y / 108 + adjustValueByPanelDistance, 0f);

            tweenPlayer.Play(emoteZoomIn);
            tweenPlayer.Play(panelZoomIn);
            tweenPlayer.Play(fadeOut);
        }

        private OsawariJson.Action ChoiceRandomAction(OsawariJson.Action[] actions)
        {
            // Picks a uniform index in 0..Length-1; the list must not be empty.
            var index = UnityEngine.Random.Range(0, actions.Length);
            return actions[index];
        }

        private OsawariJson.ReactionOperationSet FindOsawariReactionOperationSet(DateOsawariTouchController.OsawariPosition position)
        {
            OsawariJson.ReactionOperationSet reactionSet = null;

            switch (position)
            {
                case DateOsawariTouchController.OsawariPosition.All:
                    reactionSet = osawariJson.word.reaction.all;
                    break;
                case DateOsawariTouchController.OsawariPosition.Face:
                    reactionSet = osawariJson.word.reaction.face;
                    break;
                case DateOsawariTouchController.OsawariPosition.Bust:
                    reactionSet = osawariJson.word.reaction.bust;
                    break;
                default:
                    // Any position other than All, Face or Bust has no reaction set; the callers
                    // filter out Out before this.
                    throw new InvalidOperationException();
            }

            return reactionSet;
        }

        private OsawariJson.Action FindStageEntryOsawariAction(int entryStage)
        {
            OsawariJson.Action action = null;
            // Data without stage entries makes every stage report no entry, so
            // StageChangeAction(1) continues silently and the next stage ends the session.
            if (osawariJson.word.entry == null)
            {
                return null;
            }

            // Stages outside 1 to 4 give null, which StageChangeAction treats as the end.
            switch (entryStage)
            {
                case 1:
                    if (osawariJson.word.entry.first != null)
                    {
                        action = osawariJson.word.entry.first;
                    }
                    break;

                case 2:
                    if (osawariJson.word.entry.second != null)
                    {
                        action = osawariJson.word.entry.second;
                    }
                    break;

                case 3:
                    if (osawariJson.word.entry.third != null)
                    {
                        action = osawariJson.word.entry.third;
                    }
                    break;

                case 4:
                    if (osawariJson.word.entry.fourth != null)
                    {
                        action = osawariJson.word.entry.fourth;
                    }
                    break;

                default:
                    break;
            }

            return action;
        }

        private OsawariJson.Action FindOsawariAction(OsawariJson.ReactionStageSet stageSet)
        {
            OsawariJson.Action action = null;

            // Only stages 1 to 3 have reaction lists; callers return at stage 4 before reaching
            // this.
            switch (currentStage)
            {
                case 1:
                    action = ChoiceRandomAction(stageSet.first);
                    break;

                case 2:
                    action = ChoiceRandomAction(stageSet.second);
                    break;

                case 3:
                    action = ChoiceRandomAction(stageSet.third);
                    break;

                default:
                    throw new InvalidOperationException();
            }

            return action;
        }

        /// <summary>
        /// セリフ制御。
        /// </summary>
        /// <param name="action">セリフ</param>
        /// <param name="displaySeconds">表示時間。秒</param>
        /// <param name="callback">コールバック</param>
        private void TalkBalloonDisplay(OsawariJson.Action action, float displaySeconds = 2, bool random = true, Action callback = null)
        {
            // Stays true until the balloon's completion callback, blocking tap love and reactions
            // meanwhile.
            speaking = true;

            Debug.Log("1");

            // 吹き出し
            // ランダムで左右表示切り替え
            if (random && UnityEngine.Random.Range(0, 2) == 0)
            {
                talkBalloonController.transform.parent.transform.localPosition = new Vector3(-560f, 175f, 0f);
                talkBalloonController.FlipPanelHorizontally(false);
            }
            else
            {
                talkBalloonController.transform.parent.transform.localPosition = new Vector3(560f, 175f, 0f);
                talkBalloonController.FlipPanelHorizontally(true);
            }

            Debug.Log("2");

            // Lines without a voice show text only.
            if (action.voice != null)
            {
                var clip = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadVoice(
                    monster.GetImageId(), 
                    action.voice, 
                    false);

                AudioManager.PlayForVoice(clip);
            }

            Debug.Log("3");

            // Entry speeches pass 2 or 3 seconds; reactions use the default 2.
            talkBalloonController.displaySeconds = displaySeconds;

            Debug.Log("4");

            // Short single-line text is centred; longer or multi-line text is left-aligned.
            if (isOneLineText(action.talk))
            {
                talkBalloonController.SetTalkAlignment(TextAnchor.MiddleCenter);
            }
            else
            {
                talkBalloonController.SetTalkAlignment(TextAnchor.MiddleLeft);
            }

            Debug.Log("5");

            // The completion callback clears speaking, then restores the neutral timeline or runs
            // the given callback instead.
            talkBalloonController.DisplayOn(string.Empty, action.talk, () =>
            {
                Debug.Log("6");

                speaking = false;
                // When a callback such as Finish runs, the character keeps the stage-entry
                // timeline.
                if (callback == null)
                {
                    emotePlayer.mainTimelineLabel = neutralTimeLineLabel;
                }
                else
                {
                    callback();
                }
            });
        }

        private bool isOneLineText(string text)
        {
            // Any line break makes the text multi-line.
            if (text.IndexOf("\n") != -1)
            {
                return false;
            }

            // Example: a 9-character line without a line break counts as not one line and is
            // left-aligned; 8 characters are centred.
            if (text.Length > 8)
            {
                return false;
            }

            return true;
        }

        // お触り禁止にしてビジュアルを終了する
        private void FinishContorl()
        {
            touchActive = false;  //お触りタッチ禁止
            FaceDragStop(); // ドラッグSEがなり続けるのを防ぐためドラッグ終了にしておく
            AudioManager.StopLoopedSE(true); // ループSEを演出中は無音化

            // 各種エフェクトの終了
            touchHeart.Stop();
            swipeRipple.Stop();
            // Stops the remaining effects once touch is disabled.
            backgroundBubble.Stop();
        }

        // ビジュアルの終了
        private void Finish()
        {
            // Nadenade restores the character and calls the Play callback immediately; other kinds
            // do so after a 1-second global fade-out.
            if (IsNadenade())
            {
                emotePlayer.transform.position = startEmotePosition; // 座標を元に戻す
                // onFinishHandler is set in Play, so Finish relies on Play having run.
                onFinishHandler();
            }
            else
            {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(1.0f, () =>
                {
                    emotePlayer.transform.position = startEmotePosition; // 座標を元に戻す
                    onFinishHandler();
                });
            }
        }

        /// <summary>
        /// 御触りUIの表示設定
        /// </summary>
        /// <param name="display">表示ならtrue、非表示ならfalse</param>
        private void SetUIActive(bool display)
        {
            // Called with true when the zoom-in completes, showing the UI canvas once touch is
            // enabled.
            mainCanvas.SetActive(display);
        }
    }
}
