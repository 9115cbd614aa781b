/*
 * Runs the second battle tutorial. Before the battle starts, the Explain1 story plays. After it
 * starts, DoExplain2 walks through stories Explain2 to Explain4, highlighting the enemy, the
 * player life bar and the active gauges. OnActionAfter counts player and non-player actions
 * separately and starts lessons guarded by flags: enemy life on the third player action, player
 * life on the first enemy action, and healing plus a player 2 skill selection on the second. A
 * player skill use starts a gauge lesson, then a player 1 skill selection and an enemy-target tap.
 * Every sequence callback reads and advances the shared step field, which decides the next
 * highlight and story.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Battle;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.User;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.Battle;
using JsonFx.Json;
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.UI.Extensions;
using TutorialStatus = Selririx.Moefan.Models.Entities.User.TutorialStatus;

namespace Selririx.Moefan.Controllers.Tutorial.Battle
{
	public class Battle2TutorialStrategy : BattleTutorialStrategy
	{
		public GameObject player1Object;
        public Button player1ObjectButton;
        public Button player1SkillButton;
        public GameObject player1ActiveGaugeObject;
        public RectTransform player1ActiveGaugeValueRect;
        public GameObject player2Object;
        public Button player2ObjectButton;
        public Button player2SkillButton;
        public GameObject player2ActiveGaugeObject;
        public RectTransform player2ActiveGaugeValueRect;
        public GameObject playerLifeObject;
        public RectTransform playerLifeRect;
        public GameObject skillOverlayObject;

        public EnemyTeamController enemyTeamController;

        private Step step;
		private int userMonsterAttackCount;
		private int otherMonsterAttackCount;

		private bool finishAutoAttackTutorial;
		private bool finishDamageTutorial;
		private bool finishHealTutorial;
		private bool finishAttackSkillTutorial;

		public override TutorialStatus GetCurrentTutorialStage() {
			return TutorialStatus.Battle2;
		}

        public override Option<QuestTransaction> GetTutorialBattleScript()
        {
            return new None<QuestTransaction>();
        }

        public override bool UseBossEncounterEffect()
        {
            return false;
        }

        /// <summary>
        /// Setting the step to Explain2 here matters: DoExplain2's sequence callback switches on it
        /// and expects Explain2 on its first call.
        /// </summary>
        public override void OnBattleStartBefore() {
			Exec(() => OpenStoryPlayer(Step.Explain1.ToString(), () => {
				step = Step.Explain2;
				return DoNothing();
			}));
		}

		public override void OnBattleStartAfter() {
			Exec(() => DoExplain2());
		}

		/// <summary>
		/// Each call of the sequence callback closes the highlights that the previous case opened,
		/// opens the next ones and advances the step. It returns the next story's name, or None
		/// from the default case after closing the gauge highlights. The locals are captured by the
		/// lambda, so later calls can close what earlier calls created.
		/// </summary>
		IEnumerator DoExplain2() {
			// 説明２－１
			yield return null;
			LimitedTapOverlayController enemyOverlay = OverlayObject(GetEnemyMonsterLayout(), ignoreRaycast: true);

			LimitedTapOverlayController player1Overlay = null;
			LimitedTapOverlayController player2Overlay = null;
			LimitedTapOverlayController playerLifeOverlay = null;
			LimitedTapOverlayController player1ActiveGaugeOverlay = null;
			LimitedTapOverlayController player2ActiveGaugeOverlay = null;
			EmphaticFrameController player1ActiveGaugeValueFrame = null;
			EmphaticFrameController player2ActiveGaugeValueFrame = null;
			var baseStep = OpenSequentialStoryPlayer(Step.Explain2.ToString(), () => {
				switch (step) {
					case Step.Explain2:
						enemyOverlay.Close();
						playerLifeOverlay = OverlayObject(playerLifeObject, ignoreRaycast: true);
						player1Overlay = OverlayObject(player1Object, false);
						player2Overlay = OverlayObject(player2Object, false);
						step = Step.Explain3;
						return new Some<string>(Step.Explain3.ToString());

					case Step.Explain3:
						playerLifeOverlay.Close();
						player1Overlay.Close();
						player2Overlay.Close();
						// The gauge values get an emphatic frame as well as an overlay on the
						// whole gauge object.
						player1ActiveGaugeValueFrame = ShowEmphaticFrame(player1ActiveGaugeValueRect, new Vector2(30.0f, 50.0f));
						player2ActiveGaugeValueFrame = ShowEmphaticFrame(player2ActiveGaugeValueRect, new Vector2(30.0f, 50.0f));
						player1ActiveGaugeOverlay = OverlayObject(player1ActiveGaugeObject, ignoreRaycast: true);
						player2ActiveGaugeOverlay = OverlayObject(player2ActiveGaugeObject, ignoreRaycast: false);
						step = Step.Explain4;
						return new Some<string>(Step.Explain4.ToString());

					default:
						player1ActiveGaugeValueFrame.Close();
						player2ActiveGaugeValueFrame.Close();
						player1ActiveGaugeOverlay.Close();
						player2ActiveGaugeOverlay.Close();
						return new None<string>();
				}
			}, () => DoNothing());
			// Forwards every item of the inner sequence, so it runs as part of this coroutine.
			while (baseStep.MoveNext()) {
				yield return baseStep.Current;
			}
		}

		/// <summary>
		/// Only one of the two counters goes up per action. Because the lesson checks use ==, a
		/// lesson can only start on the action that brings its counter to exactly the target. The
		/// else-if chain starts at most one lesson per action.
		/// </summary>
		public override void OnActionAfter(ActionResult actionResult) {
			if (actionResult.ActionOwner.IsPlayer()) {
				userMonsterAttackCount++;
			} else {
				otherMonsterAttackCount++;
			}

			// The flag is set inside the deferred lambda, and the step is forced to Explain5 so
			// the callback's first case matches.
			if (userMonsterAttackCount == 3 && !finishAutoAttackTutorial) {
				Exec(() => {
					finishAutoAttackTutorial = true;
					step = Step.Explain5;
					EmphaticFrameController enemyLifeFrame = null;
					LimitedTapOverlayController enemyLifeOverlay = null;
					return OpenSequentialStoryPlayer(Step.Explain5.ToString(), () => {
						switch (step) {
							case Step.Explain5:
								var lifeGauge = GetEnemyMonsterLifeGauge();
								enemyLifeFrame = ShowEmphaticFrame(lifeGauge.GetComponent<RectTransform>(), new Vector2(30.0f, 50.0f));
								enemyLifeOverlay = OverlayObject(lifeGauge, ignoreRaycast: true);
								step = Step.Explain6;
								return new Some<string>(Step.Explain6.ToString());

							case Step.Explain6:
								step = Step.Explain7;
								enemyLifeFrame.Close();
								enemyLifeOverlay.Close();
								return new None<string>();

							default:
								return new None<string>();
						}
					}, () => DoNothing());
				});
			} else if (otherMonsterAttackCount == 1 && !finishDamageTutorial) {
					// Two Exec calls, in order. The first overlays the enemy layout and passes the
					// controller back through the callback. The second's Explain7 case closes it,
					// so the variable must be assigned by then.
					LimitedTapOverlayController enemyOverlay = null;
					Exec(() => ShowEnemyOverlay(c => enemyOverlay = c));
					Exec(() => {
					step = Step.Explain7;
					EmphaticFrameController playerLifeFrame = null;
					LimitedTapOverlayController playerLifeOverlay = null;
					return OpenSequentialStoryPlayer(Step.Explain7.ToString(), () => {
						switch (step) {
							case Step.Explain7:
								enemyOverlay.Close();
								playerLifeFrame = ShowEmphaticFrame(playerLifeRect, new Vector2(30.0f, 50.0f));
								playerLifeOverlay = OverlayObject(playerLifeObject, ignoreRaycast: true);
								step = Step.Explain8;
								return new Some<string>(Step.Explain8.ToString());

							case Step.Explain8:
								playerLifeFrame.Close();
								playerLifeOverlay.Close();
								step = Step.Explain9;
								// Unlike the other lessons, this flag is set only when the
								// Explain8 case runs, at the end of the sequence.
								finishDamageTutorial = true;
								return new None<string>();

							default:
								return new None<string>();
						}
					}, () => DoNothing());
				});
			} else if (otherMonsterAttackCount == 2 && !finishHealTutorial) {
				// After the heal stories, player 2 is guided through skill selection. The inject
				// function plays the Explain11 story, and the final function does nothing.
				Exec(() => {
					finishHealTutorial = true;
					step = Step.Explain9;
					EmphaticFrameController playerLifeFrame = null;
					LimitedTapOverlayController playerLifeOverlay = null;
					return OpenSequentialStoryPlayer(Step.Explain9.ToString(), () => {
						switch (step) {
							case Step.Explain9:
								playerLifeFrame = ShowEmphaticFrame(playerLifeRect, new Vector2(30.0f, 50.0f));
								playerLifeOverlay = OverlayObject(playerLifeObject, ignoreRaycast: true);
								step = Step.Explain10;
								return new Some<string>(Step.Explain10.ToString());

							case Step.Explain10:
								playerLifeFrame.Close();
								playerLifeOverlay.Close();
								step = Step.Explain11;
								return new None<string>();

							default:
								return new None<string>();
						}
					}, () => ExecSkillSelect(player2Object, player2ObjectButton, player2SkillButton, Step.Explain11, () => OpenStoryPlayer(Step.Explain11.ToString(), () => DoNothing()), () => DoNothing()));
				});
			} else if (actionResult.ActionOwner.IsPlayer() && actionResult.Action.IsUseSkill()
			           && !finishAttackSkillTutorial) {
				// From Explain13 the callback returns Explain14 and sets the step to Explain14, so
				// the next call falls to default and ends the sequence. After that, player 1 is
				// guided through skill selection, and an enemy-target tap ends it.
				Exec(() => {
					finishAttackSkillTutorial = true;
					step = Step.Explain12;
					LimitedTapOverlayController player2ActiveGaugeOverlay = null;
					return OpenSequentialStoryPlayer(Step.Explain12.ToString(), () => {
						switch (step) {
							case Step.Explain12:
								step = Step.Explain13;
								player2ActiveGaugeOverlay = OverlayObject(player2ActiveGaugeObject, ignoreRaycast: false);
								return new Some<string>(Step.Explain13.ToString());

							case Step.Explain13:
								step = Step.Explain14;
								player2ActiveGaugeOverlay.Close();
								return new Some<string>(Step.Explain14.ToString());

							default:
								return new None<string>();
						}
					}, () => ExecSkillSelect(player1Object, player1ObjectButton, player1SkillButton, Step.Explain15, () => DoNothing(), () => OverlaySkillOverlay()));
				});
			}
		}

		/// <summary>
		/// Explain15 plays, then the stage is marked done and control passes to free play instead
		/// of a scene change.
		/// </summary>
		public override void OnFinishedClearEffect() {
			Exec(() => OpenStoryPlayer(Step.Explain15.ToString(), () => {
                MarkTutorialStageEnd();
                OnFreePlay();
                return DoNothing();
            }));
		}

        public override Option<QuestFinishResult> GetQuestFinishResult()
        {
            return new None<QuestFinishResult>();
        }

        /// <summary>
        /// Creates the overlay at once but hands it to the callback only after one frame.
        /// </summary>
        IEnumerator ShowEnemyOverlay(Action<LimitedTapOverlayController> callback) {
			var enemyOverlay = OverlayObject(GetEnemyMonsterLayout(), ignoreRaycast: true);
			yield return null;
			callback(enemyOverlay);
		}

		/// <summary>
		/// No arrow and no black board. CanCloseFunc converts the mouse position into main-camera
		/// viewport coordinates and allows closing only when enemyTeamController finds an enemy
		/// monster there, so the coroutine ends only after a tap on an enemy.
		/// </summary>
		IEnumerator OverlaySkillOverlay() {
			var nowPlaying = true;
			var charaSelectObject = Instantiate(limitedTapOverlayPrefab);
			var charaSelect = charaSelectObject.GetComponent<LimitedTapOverlayController>();
			charaSelect.ShowArrowPosition = ArrowPosition.None;
			charaSelect.ShowBlackBoard = false;
            charaSelect.CanCloseFunc = _ => {
                var camera = Camera.main;
                var viewPos = camera.ScreenToViewportPoint(Input.mousePosition);
                return enemyTeamController.FindEnemyMonsterContainsInRect(viewPos, camera).IsDefined();
            };
			charaSelect.onClose += () => {
				nowPlaying = false;
			};
			charaSelect.Show(skillOverlayObject, skillOverlayObject.GetComponent<Button>());
			while (nowPlaying) {
				yield return null;
			}
		}

		/// <summary>
		/// When the portrait overlay closes, two effects are queued on BattleEffectManager in
		/// order: injectFunc's coroutine first, then the skill-button step. injectFunc is only
		/// invoked at that moment. This coroutine itself returns right after the close.
		/// </summary>
		IEnumerator ExecSkillSelect(GameObject playerObject, Button playerObjectButton, Button playerSkillButton, Step nextStep, Func<IEnumerator> injectFunc, Func<IEnumerator> finalFunc) {
			var nowPlaying = true;
			var charaSelectObject = Instantiate(limitedTapOverlayPrefab);
			var charaSelect = charaSelectObject.GetComponent<LimitedTapOverlayController>();
			charaSelect.ShowArrowPosition = ArrowPosition.Top;
			charaSelect.ShowBlackBoard = true;
			charaSelect.onClose += () => {
				nowPlaying = false;
				SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.AddEffect(EffectUtils.Exec(injectFunc()));
				SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.AddEffect(EffectUtils.Exec(DoSkillExecute(playerSkillButton, nextStep, finalFunc)));
			};
			charaSelect.Show(playerObject, playerObjectButton);

			while (nowPlaying) {
				yield return null;
			}
		}

		/// <summary>
		/// When the skill-button overlay closes, finalFunc's coroutine is queued and the step
		/// becomes nextStep. The wait loop ends on the same close.
		/// </summary>
		IEnumerator DoSkillExecute(Button playerSkillButton, Step nextStep, Func<IEnumerator> finalFunc) {
			var nowPlaying = true;
			var charaSkillSelectObject = Instantiate(limitedTapOverlayPrefab);
			var charaSkillSelect = charaSkillSelectObject.GetComponent<LimitedTapOverlayController>();
			charaSkillSelect.ShowArrowPosition = ArrowPosition.Top;
			charaSkillSelect.ShowBlackBoard = true;
			charaSkillSelect.onClose += () => {
				nowPlaying = false;
				SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.AddEffect(EffectUtils.Exec(finalFunc()));
				step = nextStep;
			};
			charaSkillSelect.Show(playerSkillButton.gameObject, playerSkillButton);

			while (nowPlaying) {
				yield return null;
			}
		}

		TextAsset ReadTextAssetByStep(Step step) {
			return ReadTextAssetByName(step.ToString());
		}

		/// <summary>
		/// These tag lookups use Unity's FindGameObjectWithTag, which returns null when no active
		/// object has the tag.
		/// </summary>
		GameObject GetEnemyMonsterLayout() {
			return GameObject.FindGameObjectWithTag("EnemyMonsterLayout");
		}

		GameObject GetEnemyMonster() {
			return GameObject.FindGameObjectWithTag("EnemyMonster");
		}

		GameObject GetEnemyMonsterCharacter() {
			return GameObject.FindGameObjectWithTag("EnemyMonsterCharacter");
		}

		GameObject GetEnemyMonsterLifeGauge() {
			return GameObject.FindGameObjectWithTag("EnemyMonsterLifeGauge");
		}

		/// <summary>
		/// The names double as story asset names through ToString(). The step field holds which
		/// case the active sequence callback will run next.
		/// </summary>
		private enum Step
		{
			Explain1 = 0,
			Explain2 = 10,
			Explain3 = 20,
			Explain4 = 30,
			Explain5 = 40,
			Explain6 = 50,
			Explain7 = 60,
			Explain8 = 70,
			Explain9 = 80,
			Explain10 = 90,
			Explain11 = 100,
			Explain12 = 110,
			Explain13 = 120,
			Explain14 = 130,
			Explain15 = 140,
			End = 150,
		}
	}
}
