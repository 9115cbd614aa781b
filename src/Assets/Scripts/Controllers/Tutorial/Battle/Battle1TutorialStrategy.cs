/*
 * Runs the first battle tutorial from battle callbacks. After the battle starts, the Explain1
 * story plays and the step moves to EnemyExplain1. From the third action on, every action
 * dispatches on the shared step field: the enemy is highlighted during a story, and then players 3
 * and 1 are walked through selecting a character and a skill, with each finished coroutine moving
 * the step on. When the clear effect starts, the EnemyExplain2 story plays. When it finishes, the
 * stage is marked done and the scene fades out to the next one.
 */
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Story;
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
	public class Battle1TutorialStrategy : BattleTutorialStrategy
	{
		public GameObject player1Object;
        public Button player1ObjectButton;
        public Button player1SkillButton;
        public GameObject player2Object;
        public Button player2ObjectButton;
        public Button player2SkillButton;
        public GameObject player3Object;
        public Button player3ObjectButton;
        public Button player3SkillButton;
        public GameObject player4Object;
        public Button player4ObjectButton;
        public Button player4SkillButton;
        public GameObject player5Object;
        public Button player5ObjectButton;
        public Button player5SkillButton;

		private Step step;
		private int actionCount;

		public override TutorialStatus GetCurrentTutorialStage() {
			return TutorialStatus.Battle1;
		}

		/// <summary>
		/// The step is set inside the story's completion callback, so the action-driven sequence
		/// starts only after the opening story ends.
		/// </summary>
		public override void OnBattleStartAfter() {
			Exec(() => OpenStoryPlayer(Step.Explain1.ToString(), () => {
				step = Step.EnemyExplain1;
				return DoNothing();
			}));
		}

		/// <summary>
		/// actionCount counts every action, so the first two actions do nothing. Steps without a
		/// case, such as EnemyExplain2 once player 1's skill selection has finished, also do
		/// nothing.
		/// </summary>
		public override void OnActionAfter(ActionResult actionResult) {
			actionCount++;
			if (actionCount >= 3) {
				switch (step) {
					case Step.EnemyExplain1:
						Exec(() => OverlayAndPlayStory(GetEnemyMonsterCharacter(), Step.EnemyExplain1, Step.Explain2));
						break;
					case Step.Explain2:
						Exec(() => OpenStoryPlayer(Step.Explain2.ToString(), () => ExecSkillSelect(player3Object, player3ObjectButton, player3SkillButton, Step.Explain3)));
						break;
					case Step.Explain3:
						Exec(() => OpenStoryPlayer(Step.Explain3.ToString(), () => ExecSkillSelect(player1Object, player1ObjectButton, player1SkillButton, Step.EnemyExplain2)));
						break;
				}
			}
		}

		public override void OnStartClearEffect() {
			Exec(() => OpenStoryPlayer(Step.EnemyExplain2.ToString(), () => DoNothing()));
		}

		public override void OnFinishedClearEffect() {
			Exec(() => {
				MarkTutorialStageEnd();
				return FadeOut(() => GoToNextScene());
			});
		}

		/// <summary>
		/// Plays the story named after `current` and polls each frame until the player's finish
		/// callback clears nowPlaying and destroys the player object. The overlay on `target` is
		/// created on the first frame after playback starts, not before the first yield. After
		/// playback, the step moves to `next` and the overlay closes.
		/// </summary>
		IEnumerator OverlayAndPlayStory(GameObject target, Step current, Step next) {
			var storyPlayerObject = Instantiate(storyPlayerPrefab);
			var textAsset = ReadTextAssetByName(current.ToString());
			var story = JsonReader.Deserialize<Story>(textAsset.text);
			var nowPlaying = true;

			var storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController>();
			storyPlayerController.Initialize(story, new Vector3(0.0f, 0.0f, -28.0f), 10.0f);
			storyPlayerController.Play(() => {
				nowPlaying = false;
				DestroyObject(storyPlayerObject);
			}, null);

			LimitedTapOverlayController enemyOverlay = null;

			while (nowPlaying) {
				yield return null;
				if (enemyOverlay == null) {
					enemyOverlay = OverlayObject(target, ignoreRaycast: true);
				}
			}
			step = next;
			enemyOverlay.Close();
		}

		/// <summary>
		/// Chains two overlays. Closing the portrait overlay opens a second one on the skill
		/// button. Closing that one sets the step to nextStep and ends the per-frame wait, so the
		/// caller resumes only after both taps.
		/// </summary>
		IEnumerator ExecSkillSelect(GameObject playerObject, Button playerObjectButton, Button playerSkillButton, Step nextStep) {
			var nowPlaying = true;
			var charaSelectObject = Instantiate(limitedTapOverlayPrefab);
            var charaSelect = charaSelectObject.GetComponent<LimitedTapOverlayController>();
			charaSelect.ShowArrowPosition = ArrowPosition.Top;
			charaSelect.ShowBlackBoard = true;
			charaSelect.onClose += delegate {
				var skillSelectObject = Instantiate(limitedTapOverlayPrefab);
				var skillSelect = skillSelectObject.GetComponent<LimitedTapOverlayController>();
				skillSelect.ShowArrowPosition = ArrowPosition.Top;
				skillSelect.ShowBlackBoard = true;
				skillSelect.onClose += () => {
					step = nextStep;
					nowPlaying = false;
				};
				skillSelect.Show(playerSkillButton.gameObject, playerSkillButton);
			};
			charaSelect.Show(playerObject, playerObjectButton);

			while (nowPlaying) {
				yield return null;
			}
		}

		TextAsset ReadTextAssetByStep(Step step) {
			return ReadTextAssetByName(step.ToString());
		}

		/// <summary>
		/// Each name doubles as the text asset name of its story, because the code passes
		/// Step.ToString() to the story loaders. The values are spaced by 10.
		/// </summary>
		private enum Step
		{
			Explain1 = 0,
			EnemyExplain1 = 10,
			Explain2 = 20,
			CharaSelect1 = 30,
			Explain3 = 40,
			CharaSelect2 = 50,
			EnemyExplain2 = 60,
			End = 70,
		}
	}
}
