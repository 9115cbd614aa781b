/*
 * Builds one result label for each of the current user's monsters in a quest result, then drives
 * all their experience gauges until every label reports finished, with a looped sound playing
 * meanwhile. Initialize must run before LevelUp, because LevelUp works on the label list that
 * Initialize fills. LevelUp starts every label's gauge plus a coroutine that polls the labels each
 * frame. A click or SkipLevelUp stops that coroutine and jumps the labels still running to their
 * end. FinishLevelUp runs the callback, stops the looped sound and sets the finished flag that
 * blocks further clicks.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using System.Linq;
using Selririx.Moefan.Data.Dao;
using UniRx;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Data;
using Selririx.Moefan.Models;

namespace Selririx.Moefan.Controllers.BattleResult
{
	public class BattleMonsterResultContoller : SelririxMonoBehaviour
	{
		public GameObject characterAreaObject;

		public GameObject characterLabelPrefab;

		List<BattleMonsterResultLabelContoller> battleResultCharacterContollers;

		Coroutine levelUpProgress;

		System.Action levelUpFinishedCallback;

		bool isLevelUpFinished;

		public void Initialize(QuestFinishResult questFinishResult)
		{
			var monsterParameterDao = new MonsterParameterDao();
			var user = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser;

			battleResultCharacterContollers = new List<BattleMonsterResultLabelContoller>();
			// Before and after monsters are paired by position, so afterUserMonsters must have at
			// least as many entries; pairs whose after entry belongs to another user get no label.
			questFinishResult.beforeUserMonsters.ZipWithIndex().ForEach(t => {
				var beforeMonster = t.Item1;
				var index = t.Item2;

				var afterMonster = questFinishResult.afterUserMonsters[index];
				if (afterMonster.userId != user.id) return;

				var characterLabel = Instantiate(characterLabelPrefab) as GameObject;
				characterLabel.transform.SetParent(characterAreaObject.transform, false);

				var contorller = characterLabel.GetComponent<BattleMonsterResultLabelContoller>();
				// Both wrappers share the master data looked up from the before entry's monster.
				var monster = monsterParameterDao.FindBy(beforeMonster.monster).GetOrException();
				contorller.Initialize(
					new WrappedUserMonster(beforeMonster, monster),
					new WrappedUserMonster(afterMonster, monster)
				);
				battleResultCharacterContollers.Add(contorller);
			});

		}

		public void LevelUp(System.Action callback = null)
		{
			levelUpFinishedCallback = callback;
			isLevelUpFinished = false;
			battleResultCharacterContollers.ForEach(l => l.Progress());
			levelUpProgress = StartCoroutine(LevelUpProcess());
		}

		/**
		 * ゲームオブジェクトがクリックされた際の処理
		 */
		public void OnMouseDown()
		{
			if(isLevelUpFinished)
				return;

			SkipLevelUp();
		}

		public void SkipLevelUp()
		{
			isLevelUpFinished = true;
			// Before LevelUp has started a coroutine, only the flag is set, and LevelUp clears it
			// again.
			if (levelUpProgress == null) return;
			
			StopCoroutine(levelUpProgress);
			levelUpProgress = null;

			// The list has been pruned by LevelUpProcess, so only labels that were not yet
			// finished are skipped.
			battleResultCharacterContollers.ForEach(l => l.Skip());
			FinishLevelUp();
		}

		IEnumerator LevelUpProcess()
		{
			// 経験値の音を鳴らす
			AudioManager.PlayForLoopSE(ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadSE(SEKey.BattleResultCountUpExp));
			while (battleResultCharacterContollers.NonEmpty())
			{
				// The remaining labels are taken before waiting and stored after it; the loop ends
				// once every label reports IsFinish.
				var remainLabelContorllers = battleResultCharacterContollers.Filter(l => !l.IsFinish);
				yield return new WaitForEndOfFrame();
				this.battleResultCharacterContollers = remainLabelContorllers;
			}

			FinishLevelUp();
		}

		private void FinishLevelUp()
		{
			if (levelUpFinishedCallback != null)
			{
				// The callback runs before the looped sound is stopped.
				levelUpFinishedCallback();
			}
			AudioManager.StopLoopedSE(false);
			isLevelUpFinished = true;
		}

	}
}
