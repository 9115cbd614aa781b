/*
 * Plays the enhancement result sequence: material icons fly into the base monster one after
 * another, the base icon flashes and is replaced by the monster's battle image, then a level-up
 * panel is shown and, when any skill level rose, a skill-level-up panel follows. Initialize must
 * be called before Render; Render fades in the global menu and starts a chain whose stages are
 * linked by coroutines, tween callbacks and global fade callbacks. The step field records how far
 * the chain has got, and each press of the next button acts on it. The callback given to Render
 * runs after the final fade to black.
 */
using System;
using System.Collections;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using static Selririx.Moefan.Utils.Extensions.GameObjectExtensions;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
	public class EnhancementDirectionController : SelririxMonoBehaviour
	{
		/// <summary>
		/// Progress of the sequence as read by Next. Awake is the default value before Initialize,
		/// and Next does nothing in Awake or Initialized.
		/// </summary>
		public enum Step
		{
			Awake,
			Initialized,
			LevelUpResultRender,
			LevelUpResultRendered,
			SkillLevelUpRender,
			SkillLevelUprendered,
		}

		public BaseController baseController;
		public GameObject materialComponents;
		public Image monsterImage;
		public GameObject powerUpEffectPrefab;
		public GameObject materialPrefab;
		public GameObject resultGoodPrefab;
		public GameObject resultGreatPrefab;
		public GameObject skillLevelUpPrefab;
		public Vector3 resultTextPosition = new Vector3(1f, -1f, 0f);
		public Vector3 skillLevelUpTextPosition = new Vector3(0f, 0f, 0f);
		public MonsterLevelUpDirectionController monsterLevelUpDirectionController;
		public MonsterSkillLevelUpDirectionController monsterSkillLevelUpDirectionController;
		public Button nextButton;

		/// <summary>
		/// Layout for material icons: five per row, with neighbouring columns columnWidth + padding
		/// = 200 apart.
		/// </summary>
		private int rowCount = 5;
		private float columnWidth = 164f;
		private float padding = 36f;
		private Step step;
		private WrappedUserMonster beforeUserMonster;
		private WrappedUserMonster afterUserMonster;
		private List<UserMonster> materialUserMonsters;
		private bool isFever;
		private List<MaterialController> materialControllers;
		private Action callback;

		public void Initialize(WrappedUserMonster beforeUserMonster, WrappedUserMonster afterUserMonster, List<UserMonster> materialUserMonsters, bool isFever){
			this.beforeUserMonster = beforeUserMonster;
			this.afterUserMonster = afterUserMonster;
			this.materialUserMonsters = materialUserMonsters;
			this.isFever = isFever;

			nextButton.onClick.AddListener(() => {
				Next();
			});

			baseController.Initialize(beforeUserMonster.UserMonster.monster);

			materialControllers = new List<MaterialController>();
			for(int i = 0; i < materialUserMonsters.Count; i++){
				// Each material is created at the position GetPosition returns, so the layout
				// needs the total count before any icon exists.
				GameObject materialObject = Instantiate(materialPrefab, GetPosition(i, materialUserMonsters.Count), this.transform.rotation) as GameObject;
				materialComponents.AppendChild(materialObject, false);
				MaterialController materialController = materialObject.GetComponent<MaterialController>();
				materialController.Initialize(materialUserMonsters[i].monster);
				materialControllers.Add(materialController);
			}
			InitializeMonsterImage();

			step = Step.Initialized;
		}

		private void InitializeMonsterImage(){
			monsterImage.sprite = ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadBattleImage(beforeUserMonster.UserMonster.monster.GetBattleImageId());
			monsterImage.enabled = false;
		}

		public void Render(Action callback){
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, delegate(){
				// The callback is stored only once the fade-in finishes; Next invokes it when the
				// sequence ends.
				this.callback = callback;
				StartCoroutine(RenderMaterialIn());
			});
		}
		
		private IEnumerator RenderMaterialIn()
		{
			yield return new WaitForSeconds(0.3f);

			// materialControllers was built from materialUserMonsters, so the two counts match.
			// Every icon but the last triggers a small flash on the base and is followed by a 0.2
			// s pause, and the completion of the last one starts RenderIconFadeOut. With no
			// materials nothing is started and the sequence goes no further.
			int max = materialUserMonsters.Count;
			int current = 0;
			foreach(MaterialController controller in materialControllers){
				if(current == max - 1){
					controller.MaterialIn(delegate() {
						RenderIconFadeOut();
					});
				}else{
					controller.MaterialIn(delegate() {
						baseController.EffectSmallFlash();
					});
					yield return new WaitForSeconds(0.2f);
				}
				current++;
			}
		}

		private void RenderIconFadeOut()
		{
			StartCoroutine(RenderIconFadeOutCoroutine());
		}
		private IEnumerator RenderIconFadeOutCoroutine()
		{
			AudioManager.PlayForSE(SEKey.EnhancementFinish);
			
			baseController.EffectLargeFlash();
			baseController.EffectHalo();
			yield return new WaitForSeconds(0.8f);

			// While the screen is faded to white, the base icon object is destroyed and the battle
			// image is shown in its place. The level-up panel then fades in, the screen fades back
			// in and the level result begins.
			ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, Color.white, delegate() {
				monsterImage.enabled = true;
				Destroy(baseController.gameObject);
				GameObject effect = Instantiate(powerUpEffectPrefab) as GameObject;
				monsterImage.gameObject.AppendChild(effect, true);
				monsterLevelUpDirectionController.Initialize(beforeUserMonster, afterUserMonster);
				monsterLevelUpDirectionController.FadeIn(delegate() {
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeIn(0.5f, delegate() {
						RenderLevelResult();
					});
				});
			});
		}

		private void RenderLevelResult()
		{
			step = Step.LevelUpResultRender;
			StartCoroutine(RenderLevelResultCoroutine());
		}
		private IEnumerator RenderLevelResultCoroutine()
		{
			yield return new WaitForSeconds(0.3f);
			
			// Fever selects the great result text and adds a voice line. Both branches wait 1.5 s
			// in total before the level-up panel starts rendering.
			GameObject resultPrefab = resultGoodPrefab;
			if(isFever){
				resultPrefab = resultGreatPrefab;
			}
			GameObject resultTextObj = Instantiate(resultPrefab, resultTextPosition, this.transform.rotation) as GameObject;
			gameObject.AppendChild(resultTextObj, true);

			if(isFever){
				yield return new WaitForSeconds(0.5f);
				AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinishForSuperRare));
				AudioManager.PlayForVoice(ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadLineaVoice("018"));
				yield return new WaitForSeconds(1f);
			}else{
				AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinishForSuperRare));
				yield return new WaitForSeconds(1.5f);
			}
			
			// Step becomes LevelUpResultRendered only when the panel's render completes, so until
			// then a press of the next button skips rather than advances.
			monsterLevelUpDirectionController.Render(delegate() {
				step = Step.LevelUpResultRendered;
			});
		}

		/// <summary>
		/// Step stays SkillLevelUpRender, in which Next does nothing, until the skill panel
		/// finishes rendering.
		/// </summary>
		private IEnumerator RenderSkillResult()
		{
			step = Step.SkillLevelUpRender;
			monsterLevelUpDirectionController.FadeOut();
			
			GameObject skillLevelUpTextObj = Instantiate(skillLevelUpPrefab, skillLevelUpTextPosition, this.transform.rotation) as GameObject;
			gameObject.AppendChild(skillLevelUpTextObj, true);

			AudioManager.PlayForSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadME(MEKey.GachaFinish));

			yield return new WaitForSeconds(1.3f);
			monsterSkillLevelUpDirectionController.Initialize(beforeUserMonster, afterUserMonster);
			monsterSkillLevelUpDirectionController.FadeIn(delegate() {
				monsterSkillLevelUpDirectionController.Render(delegate() {
					step = Step.SkillLevelUprendered;
				});
			});
		}
		
		private void Next()
		{
			switch(step){
			// A press while the level result is rendering forwards a skip to the level-up panel
			// instead of advancing.
			case Step.LevelUpResultRender: {
				monsterLevelUpDirectionController.Skip();
				break;
			}
			case Step.LevelUpResultRendered: {
				if(ExistsSkillLevelUp()){
					StartCoroutine(RenderSkillResult());
				}else{
					ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, Color.black, delegate() {
						callback();
					});
				}
				break;
			}
			case Step.SkillLevelUpRender: {
				break;
			}
			case Step.SkillLevelUprendered: {
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(0.5f, Color.black, delegate() {
					callback();
				});
				break;
			}
			}
		}

		/// <summary>
		/// True if any skill's level rose. Skills are compared by index, so afterSkills needs at
		/// least as many entries as beforeSkills.
		/// </summary>
		private bool ExistsSkillLevelUp()
		{
			bool isChanged = false;
			List<UserSkill> beforeSkills = beforeUserMonster.Skills;
			List<UserSkill> afterSkills = afterUserMonster.Skills;
			for(int i = 0; i < beforeSkills.Count; i++){
				UserSkill beforeSkill = beforeSkills[i];
				UserSkill afterSkill = afterSkills[i];
				if(beforeSkill.level < afterSkill.level){
					isChanged = true;
				}
			}
			return isChanged;
		}

		/// <summary>
		/// Indices 0 to 4 go on the upper row at y -160 and later ones on the lower row at y -380.
		/// </summary>
		private Vector3 GetPosition(int index, int totalCount){
			if(index < rowCount){
				return new Vector3(GetPositionX(index, totalCount), -160f, 0f);
			}else{
				return new Vector3(GetPositionX(index, totalCount), -380f, 0f);
			}
		}

		/// <summary>
		/// Centres each row on x 0. actualWidth is 164/2 + 36/2 = 100, so neighbours sit 200 apart,
		/// and 4 icons land at -300, -100, 100 and 300. For 7 materials, index 5 becomes index 0 of
		/// a 2-icon second row and lands at -100. A row count outside 1..5, as with more than 10
		/// materials, throws.
		/// </summary>
		private float GetPositionX(int index, int totalCount){
			int tempIndex = index;
			int tempTotalCount = totalCount;
			if(index < rowCount){
				if(totalCount >= rowCount){
					tempTotalCount = rowCount;
				}
			}else{
				tempIndex = index - rowCount;
				tempTotalCount = totalCount - rowCount;
			}
			float actualWidth = columnWidth/2 + padding/2;
			switch(tempTotalCount){
			case 1:
				return 0f;
			case 2:
				switch(tempIndex){
				case 0:
					return -actualWidth * 1;
				case 1:
					return actualWidth * 1;
				default:
					throw new InvalidOperationException();
				}
			case 3:
				switch(tempIndex){
				case 0:
					return -actualWidth * 2;
				case 1:
					return 0f;
				case 2:
					return actualWidth * 2;
				default:
					throw new InvalidOperationException();
				}
			case 4:
				switch(tempIndex){
				case 0:
					return -actualWidth * 3;
				case 1:
					return -actualWidth * 1;
				case 2:
					return actualWidth * 1;
				case 3:
					return actualWidth * 3;
				default:
					throw new InvalidOperationException();
				}
			case 5:
				switch(tempIndex){
				case 0:
					return -actualWidth * 4;
				case 1:
					return -actualWidth * 2;
				case 2:
					return 0f;
				case 3:
					return actualWidth * 2;
				case 4:
					return actualWidth * 4;
				default:
					throw new InvalidOperationException();
				}
			}
			throw new InvalidOperationException();
		}
	}
}
