/*
 * Plays a monster's date flow from an id typed into an input field, then lets its touch areas be
 * tuned by hand. OnPlay builds a fixed scenario list and starts a chain of callbacks: a
 * before-story and an after-story, then a second pass of before-story, touch scene and
 * after-story, after which the scene reloads itself. Once the touch scene runs, the tagged
 * collision panels become half visible and their positions fill the input fields. Editing a field
 * moves the panels and rewrites a tab-separated summary for copying. The shared isFirst flag and
 * the scenario index decide which branch each callback takes.
 */
using Selririx.Moefan.Services;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Framework;

namespace Selririx.Moefan.Controllers.MonsterTest
{
	using UnityEngine.UI;
	using UnityEngine;
	using Models.Entities;
	using Selririx.Moefan.Utils;
	using Data.Dao;
	using Common.Story;
	using Date;
	using Managers;

	public class MonsterPositionCheckController : SelririxMonoBehaviour
	{
		public GameObject storyPlayerPrefab;              //ストーリー再生prefab
		public GameObject osawariPrefab;                   //お触りprefab
		public GameObject loveMaxPrefab;                   //好感度MAXprefab

		public Sprite backgroundSprite;

		/// <summary>
		/// Position and camera depth that are handed to the story and touch controllers when they
		/// are initialized.
		/// </summary>
		public Vector3 storyPlayerPosition;
		public Vector3 osawariPlayerPosition;
		public float storyPlayerCameraDepth;
		public float osawariPlayerCameraDepth;

		public InputField monsterIdText;

		public Button playButton;

		public EMTransition transition;
		public GameObject initialBackgroundContainer;

		public GameObject dateLoadingHeartPrefab;
		public GameObject dateLoadingTextPrefab;

		//接触確認用
		public InputField positionHeadX;
		public InputField positionHeadW;
		public InputField positionHeadY;
		public InputField positionHeadH;

		public InputField positionBodyX;
		public InputField positionBodyW;
		public InputField positionBodyY;
		public InputField positionBodyH;

		public InputField positionBustX;
		public InputField positionBustW;
		public InputField positionBustY;
		public InputField positionBustH;

		public InputField copyAndPeast;

		private GameObject storyPlayerObject;             //ストーリー再生prefab
		private GameObject osawariObject;                 //お触りprefab
		private StoryPlayerController storyPlayerController;       //ストーリー再生
		private DateOsawariController osawariController;
		private ConfigurationDao configurationDao;

		public DateSpotLogoController logoController;

		/// <summary>
		/// Index of the next entry that GetDateScenario hands out; every story or touch setup
		/// consumes one entry.
		/// </summary>
		private int dateScenarioListIndex;
		private bool hasLevelUpScenario;

		private DateTransactionService.OsawariJson osawariJson;

		private GameObject initialBackgroundObj;

		private class DateScenario
		{
			public long monsterId;
			public int level;

			public DateScenario (long monsterId, int level)
			{
				this.monsterId = monsterId;
				this.level = level;
			}
		}

		List<DateScenario> dateScenarioList = new List<DateScenario> ();

		/// <summary>
		/// True on the first pass. That pass shows the logo and the loading transition, skips the
		/// touch scene and reuses one story player for both stories.
		/// </summary>
		private bool isFirst = true;


		// Use this for initialization
		void Start ()
		{
			configurationDao = new ConfigurationDao ();
		}

		private long GetMonsterId ()
		{
			// long.Parse throws FormatException on empty or non-numeric text.
			return long.Parse (monsterIdText.text);
		}

		public void OnPlay ()
		{
			monsterIdText.gameObject.SetActive (false);
			playButton.gameObject.SetActive (false);

			CreateDateScenario ();
			isFirst = true;
			PlayOsawariBeforeStory ();
		}

		/// <summary>
		/// Creates a fresh story player and consumes the next scenario entry. The first pass holds
		/// the story behind the area background, the logo and a two-phase transition, while later
		/// passes fade straight into the story.
		/// </summary>
		private void PlayOsawariBeforeStory ()
		{
			CreateStoryPlayer ();

			var scenario = GetDateScenario ();
			var storyJson = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadDateOsawariBeforeScenario (scenario.monsterId, scenario.level);
			var story = JsonFx.Json.JsonReader.Deserialize<Story> (storyJson.ToString ());

			storyPlayerController.Initialize (story, storyPlayerPosition, storyPlayerCameraDepth);
			storyPlayerController.SetBackgroundArea (1, "boss");
			storyPlayerController.SetBGMKey (BGMKey.Date);
			storyPlayerController.SetDisplay (true, false);

			if (isFirst) {
				var areaBackgroundObj = ApplicationSelririxMonoBehaviour<QuestResourceManager>.Instance.ReadAreaBackground (1, "normal");
				initialBackgroundObj = Instantiate (areaBackgroundObj);
				initialBackgroundContainer.AppendChild (initialBackgroundObj);

				logoController.Initialize ("仮魔界", "仮の説明");

				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn (1f, () => {
					logoController.Render (() => {
						Debug.Log("logo render ...");
						OnLogoRendered ();
					});
				});
			} else {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn (1f, () => {
					PlayOsawariBeforeStoryEnterOsawari ();
				});
			}
		}


		private void OnLogoRendered ()
		{
			Debug.Log ("logo render completed...");

			logoController.gameObject.SetActive (false);

			transition.flip = false;
			// One completion listener serves both transition phases; OnTransitionAction tells them
			// apart by transition.flip.
			transition.onTransitionComplete.AddListener (() => {
				Debug.Log ("transition completed...");
				OnTransitionAction ();
			});

			transition.Play ();
		}

		private void OnTransitionAction ()
		{
			if (!transition.flip) {
				Debug.Log ("transition completed 1...");
				StartCoroutine (PlayScenarioFromTransition ());
			} else {
				Debug.Log ("transition completed 2...");
				PlayOsawariBeforeStoryEnterOsawari ();
			}
		}

		/// <summary>
		/// Phase one ends here: after a 4 second loading screen the curve is flipped and the
		/// transition replayed, and its completion takes the flip branch into the story.
		/// </summary>
		IEnumerator PlayScenarioFromTransition ()
		{
			Destroy (initialBackgroundObj);

			this.gameObject.AppendChild (Instantiate (dateLoadingHeartPrefab));
			this.gameObject.AppendChild (Instantiate (dateLoadingTextPrefab));

			yield return new WaitForSeconds (4f);

			transition.flip = true;
			transition.FlipAnimationCurve ();
			transition.Play ();
		}

		private void PlayOsawariBeforeStoryEnterOsawari ()
		{
			// On the first pass the touch scene is skipped and the after-story follows at once;
			// later passes hide the UI and enter the touch scene.
			storyPlayerController.CharactersFadeIn (() => {
				storyPlayerController.Play (() => { 
					if (isFirst) {
						PlayOsawariAfterStory ();
					} else {
						storyPlayerController.FadeOutUI (() => {
							storyPlayerController.SetDisplay (true, true);
							GoToOsawari ();
						});
					}
				}, null);
			});
		}

		/// <summary>
		/// The first pass reuses the existing story player through ResetStory with no extra
		/// fade-in. Other passes build a new player, which replaces the one left over from the
		/// touch scene.
		/// </summary>
		private void PlayOsawariAfterStory ()
		{
			if (isFirst) {

			} else {
				CreateStoryPlayer ();
			}

			var scenario = GetDateScenario ();
			var storyJson = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadDateOsawariAfterScenario (scenario.monsterId, scenario.level);
			var story = JsonFx.Json.JsonReader.Deserialize<Story> (storyJson.ToString ());

			storyPlayerController.SetBGMKey (BGMKey.Date);

			if (isFirst) {
				storyPlayerController.ResetStory (story);
				PlayOsawariAfterScenario ();
			} else {
				storyPlayerController.Initialize (story, storyPlayerPosition, storyPlayerCameraDepth);
				storyPlayerController.SetBackgroundArea (1, "boss");

				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn (1f, () => {
					PlayOsawariAfterScenario ();
				});
			}
		}


		private void PlayOsawariAfterScenario ()
		{
			storyPlayerController.Play (() => {
				storyPlayerController.FadeOutUI (() => {
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut (1f, () => {
						// Loops back for another pass while entries remain. With the five-entry
						// list this happens once, and after the second pass the scene reloads.
						if (hasLevelUpScenario && HasNextDateScenario ()) {
							isFirst = false;
							PlayOsawariBeforeStory ();
						} else {
							GotoDateBonusResult ();
						}
					});
				});
			}, null);
		}

		private void GotoDateBonusResult ()
		{
			// Reloads this same scene, which resets all state for the next run.
			Application.LoadLevel ("MonsterPositionCheck");
		}


		// enter osawari scenario

		private void GoToOsawari ()
		{
			var bgmClip = StoryResourceManager.Instance.ReadBgm (BGMResourceKey.Osawari);
			AudioManager.PlayForBGM (bgmClip);

			CreateOsawari ();

			// The touch scene takes the character at the story's center position, a Monster that
			// carries only the scenario's id, and love increments from the stored configuration.
			var monsterObj = storyPlayerController.GetStoryCharacterObject (Story.Character.Position.Center);
			var scenario = GetDateScenario ();
			var aa = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadDateOsawariScenario (scenario.monsterId, scenario.level);
			var monster = new Monster ();
			monster.id = scenario.monsterId;
			osawariJson = JsonFx.Json.JsonReader.Deserialize<DateTransactionService.OsawariJson> (aa.ToString ());

			var configuration = configurationDao.LoadOrException(null);

			osawariController.swipeAddLoveValue = configuration.swipeAdditionalLoveValue;
			osawariController.tapAddLoveValue = configuration.tapAdditionalLoveValue;

			osawariController.Initialize (monsterObj, osawariJson, monster, backgroundSprite, osawariPlayerPosition, osawariPlayerCameraDepth);
			StartCoroutine (LevelUpScenarioOsawari ());
		}

		IEnumerator LevelUpScenarioOsawari ()
		{
			//boxcollider2dのみ置いた先に、仲良くなったら生成して置く


			GameObject loveMax = Instantiate (loveMaxPrefab, loveMaxPrefab.transform.position, loveMaxPrefab.transform.rotation) as GameObject;
			// The love-max object shows for 1.5 seconds before touch play starts and is removed
			// 1.4 seconds after it starts.
			osawariController.gameObject.AppendChild (loveMax);

			yield return new WaitForSeconds (1.5f);

			// Runs when the touch scene finishes: it restores the story display, removes the touch
			// scene and continues to the after-story.
			osawariController.Play (() => {

				//ビデオカメラ、シロ、クロの表示
				storyPlayerController.SetDisplay (true, true);

				DestroyOsawari ();
				PlayOsawariAfterStory ();
			});

			yield return new WaitForSeconds (1.4f);

			Destroy (loveMax);

			// Panels tagged CollisionPanel are matched by name: All feeds the body fields, Face
			// the head fields and Bust the bust fields, and other names are ignored. Alpha 0.5
			// makes them visible for tuning.
			var esims = GameObject.FindGameObjectsWithTag("CollisionPanel");
			foreach (var esim in esims) {
				var image = esim.GetComponent<Image>();
				var col = image.color;
				col.a = 0.5f;
				image.color = col;

				var rect = esim.GetComponent<RectTransform>();
				var sd = rect.sizeDelta;
				var ap = rect.anchoredPosition;

				var oo = esim.name;
				if (oo == "All") {
					// The fields are filled before their listeners attach, so this first fill does
					// not trigger OnApplyTouchPosition.
					positionBodyX.text = "{0}".Formats(ap.x);
					positionBodyW.text = "{0}".Formats(sd.x);
					positionBodyY.text = "{0}".Formats(ap.y);
					positionBodyH.text = "{0}".Formats(sd.y);
					SetOnValueChange(positionBodyX);
					SetOnValueChange(positionBodyW);
					SetOnValueChange(positionBodyY);
					SetOnValueChange(positionBodyH);
				} else if (oo == "Face") {
					positionHeadX.text = "{0}".Formats(ap.x);
					positionHeadW.text = "{0}".Formats(sd.x);
					positionHeadY.text = "{0}".Formats(ap.y);
					positionHeadH.text = "{0}".Formats(sd.y);
					SetOnValueChange(positionHeadX);
					SetOnValueChange(positionHeadW);
					SetOnValueChange(positionHeadY);
					SetOnValueChange(positionHeadH);
				} else if (oo == "Bust") {
					positionBustX.text = "{0}".Formats(ap.x);
					positionBustW.text = "{0}".Formats(sd.x);
					positionBustY.text = "{0}".Formats(ap.y);
					positionBustH.text = "{0}".Formats(sd.y);
					SetOnValueChange(positionBustX);
					SetOnValueChange(positionBustW);
					SetOnValueChange(positionBustY);
					SetOnValueChange(positionBustH);
				}
			}

			SetCurrentForCopy ();
		}


		private void SetOnValueChange(InputField inputField)
		{
			inputField.onValueChange.AddListener(l => {
				OnApplyTouchPosition();
			});
		}
		private void SetCurrentForCopy()
		{
			// Each line holds x, y, w and h, and the lines run body, head, bust; for example, a
			// head at x 10, y 20, w 30, h 40 becomes 10, 20, 30 and 40 separated by tabs.
			var head = "{0}\t{1}\t{2}\t{3}".Formats(positionHeadX.text, positionHeadY.text, positionHeadW.text, positionHeadH.text);
			var body = "{0}\t{1}\t{2}\t{3}".Formats(positionBodyX.text, positionBodyY.text, positionBodyW.text, positionBodyH.text);
			var bust = "{0}\t{1}\t{2}\t{3}".Formats(positionBustX.text, positionBustY.text, positionBustW.text, positionBustH.text);

			copyAndPeast.text = "{0}\r\n{1}\r\n{2}\r\n".Formats(body, head, bust);
		}

		/// <summary>
		/// Any single field edit reapplies all three panels from their fields, then refreshes the
		/// copy text.
		/// </summary>
		public void OnApplyTouchPosition()
		{
			var esims = GameObject.FindGameObjectsWithTag("CollisionPanel");

			foreach (var esim in esims) {
				var rect = esim.GetComponent<RectTransform>();
				var sd = rect.sizeDelta;
				var ap = rect.anchoredPosition;
				var oo = esim.name;
				if (oo == "All") {
					SetTouchPositionRect(rect, positionBodyX, positionBodyW, positionBodyY, positionBodyH);
				} else if (oo == "Face") {
					SetTouchPositionRect(rect, positionHeadX, positionHeadW, positionHeadY, positionHeadH);
				} else if (oo == "Bust") {
					SetTouchPositionRect(rect, positionBustX, positionBustW, positionBustY, positionBustH);
				}
			}

			SetCurrentForCopy ();
		}

		private void SetTouchPositionRect(RectTransform rect, InputField xx, InputField ww, InputField yy, InputField hh)
		{
			float x, w, y, h;
			// If any of the four fields fails to parse, for instance while only "-" has been
			// typed, the panel keeps its previous rect.
			if (!float.TryParse(xx.text, out x) || !float.TryParse(ww.text, out w) || !float.TryParse(yy.text, out y) || !float.TryParse(hh.text, out h)) {
				return;
			}
			rect.anchoredPosition = new Vector2(x, y);
			rect.sizeDelta = new Vector2(w, h);
		}


		/// <summary>
		/// 親密度段階開放、親密度ボーナス取得ペアを追加する。
		/// </summary>
		private void CreateDateScenario ()
		{
			// Five entries: two at level 0 for the first pass, and three at level 3 for the second
			// pass's before-story, touch scene and after-story. Setting hasLevelUpScenario allows
			// that second pass.
			dateScenarioList.Add (new DateScenario (GetMonsterId (), 0));     //☆1 art
			dateScenarioList.Add (new DateScenario (GetMonsterId (), 0));     //☆null art
			hasLevelUpScenario = true;

			var lv = 3;
			dateScenarioList.Add (new DateScenario (GetMonsterId (), lv));
			dateScenarioList.Add (new DateScenario (GetMonsterId (), lv));
			dateScenarioList.Add (new DateScenario (GetMonsterId (), lv));
		}

		private DateScenario GetDateScenario ()
		{
			// Returns the entry at the index, then advances and clamps to the last slot, so calls
			// past the end keep returning the final entry. Trace: the first pass takes 0 and 1,
			// the second takes 2, 3 and 4, and the index stays clamped at 4.
			var scenario = dateScenarioList [dateScenarioListIndex];
			dateScenarioListIndex++;

			if (dateScenarioListIndex >= dateScenarioList.Count) {
				dateScenarioListIndex = dateScenarioList.Count - 1;
			}

			return scenario;
		}


		/// <summary>
		/// ストーリー再生インスタンスを作成する。
		/// </summary>
		private void CreateStoryPlayer ()
		{
			// Only one story player exists at a time, because the previous one is destroyed before
			// its replacement is created.
			if (storyPlayerObject != null) {
				Destroy (storyPlayerObject);
			}
			storyPlayerObject = InstantiateAsChild(storyPlayerPrefab);
			storyPlayerController = storyPlayerObject.GetComponent<StoryPlayerController> ();
		}

		private void CreateOsawari ()
		{
			// As with the story player, only one touch scene instance is kept under this object.
			if (osawariObject != null) {
				Destroy (osawariObject);
			}

			osawariObject = InstantiateAsChild(osawariPrefab);
			osawariController = osawariObject.GetComponent<DateOsawariController> ();
		}

		private void DestroyOsawari ()
		{
			if (osawariObject != null) {
				Destroy (osawariObject);
			}
		}

		private bool HasNextDateScenario ()
		{
			// True while the index is below the last slot. Once the final entry has been taken,
			// the clamp holds the index at Count - 1 and this returns false.
			return dateScenarioListIndex < dateScenarioList.Count - 1;
		}
	}
}
