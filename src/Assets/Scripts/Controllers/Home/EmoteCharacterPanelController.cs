/*
 * Runs a home-screen character panel: it loads emote data for a monster or an NPC into an
 * EmotePlayer and, for monsters, reads a home-talk JSON that defines a whole-body and a bust touch
 * area plus the lines spoken when they are tapped. Tap handlers on the two touch controllers hand
 * an array of Actions to Talk, which picks one at random, plays its timeline, optional voice and
 * balloon text, and ignores further calls until the balloon's close callback clears the speaking
 * flag. OnGUI follows the mouse on every GUI call, decides when a held press inside a touch area
 * counts as a drag, and then steers head, body and eye variables toward the pointer. Initialize
 * relies on the configuration loaded in Awake and on the touch state it sets up.
 */
using System.Collections.Generic;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Services.DateTransactionService;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.Tween.Player;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Date;
using Action = Selririx.Moefan.Services.DateTransactionService.OsawariJson.Action;
using OsawariRect = Selririx.Moefan.Services.DateTransactionService.OsawariJson.Rect;

namespace Selririx.Moefan.Controllers.Home {
	public class EmoteCharacterPanelController : SelririxMonoBehaviour
    {
		/// <summary>
		/// エモートキャラクターパネルのアニメーションオブジェクト.
		/// </summary>
		public BasicTweenPlayer emoteCharacterTweenPlayer;

		/// <summary>
		/// 吹き出し.
		/// </summary>
		public TalkBalloonController talkBalloonController;

		/// <summary>
		/// プレイヤー.
		/// </summary>
		public EmotePlayer player;

		/// <summary>
		/// 全体用インスタンス.
		/// </summary>
		public DateOsawariSubTouchController allTouchController;

		/// <summary>
		/// 胸用インスタンス.
		/// </summary>
		public DateOsawariSubTouchController bustTouchController;

		/// <summary>
		/// 判定に使う初期化位置.
		/// </summary>
		private Vector3 playerPosition;

		/// <summary>
		/// ドラッグ中か.
		/// </summary>
		private bool trace = false;

		/// <summary>
		/// 喋っているかどうか.
		/// </summary>
		private bool speaking = false;

		/// <summary>
		/// ボイスが再生されているかどうか.
		/// </summary>
		private bool playingVoice = false;

		/// <summary>
		/// ドラッグ中.
		/// </summary>
		private bool dragging = false;

		/// <summary>
		/// ドラッグと判定する移動量と、タップと判定する押下時間.
		/// </summary>
		public float dragThreshold = 0.05f;
		/// <summary>
		/// A release counts as a tap only when no drag is active and it comes less than this many
		/// seconds after the last press, e.g. press at 10.0 s and release at 10.15 s gives 0.15
		/// &lt; 0.2, which is a tap.
		/// </summary>
		public float clickThresholdTime = 0.2f;

		/// <summary>
		/// 押した時刻.
		/// </summary>
		private float downTime = 0f;

		/// <summary>
		/// 全体、胸の触りポイントが入っているかどうかを格納しておく.
		/// </summary>
		private Dictionary<DateOsawariTouchController.OsawariPosition, bool> enterMap = new Dictionary<DateOsawariTouchController.OsawariPosition, bool>();

		/// <summary>
		/// ホーム台詞の設定.
		/// </summary>
		private HomeTalk homeTalk;

		/// <summary>
		/// 選択中のモンスターIDと好感度.
		/// </summary>
		private long selectedMonsterId;
		/// <summary>
		/// At 4 or higher, a whole-body tap may also pick specialReaction.
		/// </summary>
		private int loveLevel;

		/// <summary>
		/// タッチ回数.
		/// </summary>
		private int touchCount = 0;

		/// <summary>
		/// ひとつ前のポジション.
		/// </summary>
		private Option<Vector2> prevPosition = new None<Vector2>();

		/// <summary>
		/// configurationData.
		/// </summary>
		private Configuration configuration;

		/// <summary>
		/// ドラッグ終了と判定するまでのフレーム数.
		/// </summary>
		public int dragEndCount = 10;
		/// <summary>
		/// Reset to dragEndCount on each OnGUI call that sees a drag movement, and decremented on
		/// calls that don't; it counts OnGUI calls, which Unity can make several times per frame.
		/// </summary>
		private int dragEndCountDown = 0;

		#region ライフサイクル

		void Awake()
		{		
			ConfigurationDao configurationDao = new ConfigurationDao();
			// Loaded here because both Initialize paths read EmoteBustActionScale from it.
			configuration = configurationDao.LoadOrException();
		}

		/// <summary>
		/// Start this instance.
		/// </summary>
		void Start ()
		{
			// Captured once at Start as the origin for drag offsets, so later moves of the
			// player's transform do not shift it.
			playerPosition = player.transform.position;
		}

		void Update ()
		{
		}

		#endregion ライフサイクル

		#region 公開メソッド

		/// <summary>
		/// Initialize.
		/// </summary>
		/// <param name="monsterId">Monster identifier.</param>
		/// <param name="loveLevel">Love level.</param>
        public void Initialize(long monsterId, int loveLevel, bool isNPC = false)
        {
			// Kept for the voice lookup in Talk; loveLevel gates specialReaction.
			selectedMonsterId = monsterId;
			this.loveLevel = loveLevel;

            // モンスターの画面
            if (isNPC)
            {
                // The NPC path sets no touch handlers and reads no home talk, and leaves enterMap
                // empty, so AllExit reports true and OnGUI never starts a drag.
                InitializeForNPC();
            }
            else
            {
                InitializeForMonster();
            }
            // Set after either path has loaded the emote data, so the neutral timeline applies to
            // the newly loaded character.
            player.mainTimelineLabel = "ニュートラル";
        }

        private void InitializeForNPC()
        {
		    // ReadEmote is passed true here, unlike the monster path.
		    player.LoadData(MonsterResourceManager.Instance.ReadEmote(selectedMonsterId, true));
            player.bustScale = configuration.EmoteBustActionScale;
        }

        private void InitializeForMonster()
        {
            // 全体、胸の触りポイントの判定を初期化する.
            enterMap[DateOsawariTouchController.OsawariPosition.All] = false;
            // Both keys are seeded false, so a drag can start only after the pointer has entered
            // one of the areas.
            enterMap[DateOsawariTouchController.OsawariPosition.Bust] = false;

            player.LoadData(MonsterResourceManager.Instance.ReadEmote(selectedMonsterId));
            player.bustScale = configuration.EmoteBustActionScale;

            // ホーム台詞を読み込む.
            string json = MonsterResourceManager.Instance.ReadHomeScenario(selectedMonsterId);
		    // The deserialized object supplies the touch rects, reactions, sexual, specialReaction
		    // and greetings used by the handlers and by HomeGreeting.
		    homeTalk = JsonFx.Json.JsonReader.Deserialize<HomeTalk>(json);

			// 全体のタッチポイント
			allTouchController.SetRect(homeTalk.touchRect.all);
			// Both areas write this same downTime field, so the tap test measures from whichever
			// area was pressed last.
			allTouchController.OnPointerDownHandler = () => downTime = Time.time;
			allTouchController.OnPointerEnterHandler = () => enterMap[DateOsawariTouchController.OsawariPosition.All] = true;
            allTouchController.OnPointerExitHandler = () => enterMap[DateOsawariTouchController.OsawariPosition.All] = false;
            allTouchController.OnPointerUpHandler = () =>
            {
                if (!dragging && Time.time - downTime < clickThresholdTime)
                {
                    // 話しているときに触った場合は声を止める
                    if (speaking && playingVoice)
                    {
                        // A tap while a voiced line plays only stops the voice; speaking stays
                        // true until the balloon's callback, so no new line starts on this tap.
                        AudioManager.StopVoice();
                        playingVoice = false;
                    }
                    else
                    {
                        // タッチ回数を数える
                        touchCount++;

                        // タッチ回数が3で発動するセクハラ発言
                        bool sexualTalked = false;
                        // Every tap that doesn't stop a voice counts, even when Talk then ignores
                        // it. Taps 1 and 2 give normal reactions; tap 3 resets the count to 0 and
                        // uses sexual if it is set, otherwise a normal reaction.
                        if (touchCount >= 3)
                        {
						    touchCount = 0;
						    Action action = homeTalk.sexual;
						    if (action != null)
						    {
							    sexualTalked = true;
							    var actions = new List<Action>(1);
							    actions.Add(action);
							    Talk(actions.ToArray());
						    }
                        }

                        // セクハラ発言をしなかった場合は通常の反応をする.
                        if (!sexualTalked)
                        {
                            var baseReactions = homeTalk.reactions.all;
                            // E.g. with 3 base reactions and loveLevel 4, Talk picks from 4
                            // entries, so the special one comes up 1 time in 4.
                            if (loveLevel >= 4 && homeTalk.specialReaction != null)
                            {
                                // 好感度が高い場合は特別な反応も候補に加える
                                var list = new List<Action>(baseReactions.Length + 1);
                                list.AddRange(baseReactions);
                                list.Add(homeTalk.specialReaction);
                                Talk(list.ToArray());
                            }
                            else
                            {
                                Talk(baseReactions);
                            }
                        }
                    }
                }
            };

			// 胸のタッチポイント
			bustTouchController.SetRect(homeTalk.touchRect.bust);
            bustTouchController.OnPointerDownHandler = () => downTime = Time.time;
            bustTouchController.OnPointerEnterHandler = () => enterMap[DateOsawariTouchController.OsawariPosition.Bust] = true;
            bustTouchController.OnPointerExitHandler = () => enterMap[DateOsawariTouchController.OsawariPosition.Bust] = false;
            bustTouchController.OnPointerUpHandler = () =>
            {
                if (!dragging && Time.time - downTime < clickThresholdTime)
                {
                    // 触った時
                    Talk(homeTalk.reactions.bust);
                    // The bust blend is applied on every tap, even when Talk ignores the call
                    // because a line is still being spoken.
                    player.diffTimelineLabel = "ボヨヨンボヨヨン";
                    player.SetTimelineBlendRatio("ボヨヨンボヨヨン", 1, 0, 0);
                }
            };
        }

		/// <summary>
		/// Ones the talk open.
		/// </summary>
		/// <param name="timeLineLabel">Time line label.</param>
		/// <param name="text">Text.</param>
		public void OneTalkOpen(string timeLineLabel, string text)
		{
			// With autoClose off, the balloon stays open until OneTalkClose turns autoClose back
			// on and restores the neutral timeline.
			talkBalloonController.autoClose = false;
			player.mainTimelineLabel = timeLineLabel;
			talkBalloonController.DisplayOn(string.Empty, text);
		}

		/// <summary>
		/// Ones the talk close.
		/// </summary>
		public void OneTalkClose()
		{
			talkBalloonController.autoClose = true;
			player.mainTimelineLabel = "ニュートラル";
			talkBalloonController.DisplayOff(null);
		}

		/// <summary>
		/// 挨拶発言.
		/// </summary>
		public void HomeGreeting()
		{
			// Goes through Talk, so the greeting is skipped if a line is already being spoken.
			Talk(homeTalk.greetings);
		}

		#endregion 公開メソッド

		#region 非公開メソッド

		/// <summary>
		/// 全体、胸のどちらにも触っていないかどうかを確認する.
		/// </summary>
		/// <returns><c>true</c>, if no touch point is entered, <c>false</c> otherwise.</returns>
		private bool AllExit()
		{
			// Returns true when no area is entered, including when the map is empty.
			foreach (bool b in enterMap.Values)
			{
				if (b)
				{
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// 発言する.
		/// </summary>
		/// <param name="actions">Actions.</param>
		private void Talk(Action[] actions)
		{
			// speaking is cleared only in the DisplayOn callback below, so any Talk call made
			// before the balloon closes is dropped.
			if (!speaking)
			{ 
				speaking = true;
				// The integer upper bound is exclusive, so the index is 0 to Length - 1.
				int randomParam = Random.Range(0, actions.Length);
				player.mainTimelineLabel = actions[randomParam].timeLine;
				// playingVoice is set only for lines that have a voice, so tap-to-stop applies
				// only to voiced lines.
				if (actions[randomParam].voice != null)
				{
					AudioClip voice = MonsterResourceManager.Instance.ReadVoice(selectedMonsterId, actions[randomParam].voice);
					AudioManager.PlayForVoice(voice);
					playingVoice = true;
				}
				talkBalloonController.DisplayOn(string.Empty, actions[randomParam].talk, (() =>
				{
					speaking = false;
					playingVoice = false;
					player.mainTimelineLabel = "ニュートラル";
				}));
			}
		}

		/// <summary>
		/// Plays the emote animation.
		/// </summary>
		/// <param name="container">Container.</param>
		private void PlayEmoteAnimation(GameObject container)
		{
			AbstractTweenPlayer.PlayProperty playProperty = new AbstractTweenPlayer.PlayProperty();
			// The given container is played by emoteCharacterTweenPlayer with otherwise default
			// PlayProperty settings.
			playProperty.AnimationContainer = container;
			emoteCharacterTweenPlayer.Play(playProperty);
		}

		#endregion 非公開メソッド

		private void OnGUI()
		{
			#region マウス処理

			// The mouse is converted to world space so it can be compared with playerPosition and
			// with the previous call's position.
			Vector2 currentPosition = Camera.main.ScreenToWorldPoint(Input.mousePosition);
			bool currentAllExit = AllExit();

			// Runs only once a previous position exists, so the first call just records the
			// pointer.
			prevPosition.Each((_prevPosition) =>
			{
				Vector2 diff = currentPosition - _prevPosition;
			
				// ドラッグ処理
				if (Input.GetMouseButton(0) && diff.magnitude > dragThreshold && !currentAllExit)
				{
					// A drag starts or continues when the button is held, the pointer moved more
					// than dragThreshold world units since the last call, and it is inside an
					// area.
					dragging = true;
					dragEndCountDown = dragEndCount;
				}
				else if (dragging)
				{
					dragEndCountDown--;
					if (dragEndCountDown <= 0)
					{
						dragging = false;
					}
				}
				if (dragging)
				{
					if (!speaking)
					{
						// ドラッグ
						if (!trace)
						{
							trace = true;
							// The first drag call stops the neutral timeline so the variables set
							// below can steer the pose.
							player.StopTimeline("ニュートラル");
						}

						// 押したばかりの時はゆっくり動かす
						float weight = Mathf.Min(1, (Time.time - downTime) / 0.5f);
				
						// マウスの座標からキャラクターを動かす
						float distanceX = currentPosition.x - playerPosition.x;
						// The Y offset is measured from 1.5 units above playerPosition. weight
						// ramps from 0 to 1 over 0.5 s after the press, e.g. 0.25 s after the
						// press it is 0.5.
						float distanceY = currentPosition.y - playerPosition.y - 1.5f;
						// E.g. pointer 0.5 units right of the player with weight 1 gives head_LR 3
						// and body_LR / face_eye_LR 4.5. The negative Y factors turn the head and
						// eyes up when the pointer is above.
						player.SetVariable("head_LR", distanceX * 6 * weight, 0f, 0f);
						player.SetVariable("body_LR", distanceX * 9 * weight, 0f, 0f);
						player.SetVariable("face_eye_LR", distanceX * 9 * weight, 0f, 0f);
						player.SetVariable("head_UD", distanceY * -2 * weight, 0f, 0f);
						player.SetVariable("face_eye_UD", distanceY * -9 * weight, 0f, 0f);
					}
				}
				else
				{
					if (trace)
					{
						// When a drag ends, the neutral timeline is restored once and tracing
						// stops.
						player.mainTimelineLabel = "ニュートラル";
					}
					trace = false;
				}
			});

			// Stored after processing so the next call measures movement from here.
			prevPosition = new Some<Vector2>(currentPosition);

			#endregion マウス処理
		}

		#region データクラス

		/// <summary>
		/// Home talk.
		/// </summary>
		public class HomeTalk
		{
			/// <summary>
			/// Touch rect.
			/// </summary>
			public TouchRect touchRect;

			/// <summary>
			/// Reactions.
			/// </summary>
			public ReactionSetting reactions;

			/// <summary>
			/// Special reaction.
			/// </summary>
			public Action specialReaction;

			/// <summary>
			/// Sexuals.
			/// </summary>
			public Action sexual;

			/// <summary>
			/// Greetings.
			/// </summary>
			public Action[] greetings;

			/// <summary>
			/// Touch rect.
			/// </summary>
			public class TouchRect
			{
				/// <summary>
				/// Passed to SetRect on allTouchController and bustTouchController.
				/// </summary>
				public OsawariRect all;
				public OsawariRect bust;
			}

			/// <summary>
			/// Reaction setting.
			/// </summary>
			public class ReactionSetting
			{
				/// <summary>
				/// Talk picks one entry from each array at random; whole-body taps use all, bust
				/// taps use bust.
				/// </summary>
				public Action[] all;
				public Action[] bust;
			}
		}

		#endregion データクラス
	}
}
