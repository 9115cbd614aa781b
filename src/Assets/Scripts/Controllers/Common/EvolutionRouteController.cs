/*
 * Shows a monster's evolution line in up to three cells. SetEvolutionRoute builds the id list by
 * following recipes backward to the earliest source and forward to the last result, then sorts it.
 * It fills one cell per id, marks the given monster, and disables selection for ids that are
 * neither in the album nor owned. A monster with no recipe on either side leaves the view
 * untouched.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Services;
using Selririx.Moefan.Views.Swipe;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.MonsterList;

namespace Selririx.Moefan.Controllers.Common
{
	public class EvolutionRouteController : SelririxMonoBehaviour
	{
		public List<UserMonsterCellController> userMonsterCells;
		public List<BasicTweenPlayer> targetMarkPlayers;
		public Image arrow;
		MonsterRecipeDao monsterRecipeDao;

		public void SetEvolutionRoute(WrappedUserMonster wrappedUserMonster)
		{
			// The recipe DAO is kept in a field because the recursive scans read it, so it must be
			// created before GetEvolutionMonsterList runs.
			monsterRecipeDao = new MonsterRecipeDao ();
			AlbumMonsterDao albumMonsterDao = new AlbumMonsterDao ();
			UserMonsterDao userMonsterDao = new UserMonsterDao ();
			Monster monster = wrappedUserMonster.Monster;
			long findMonsterId = monster.id;

			List<long> monsterIdList = GetEvolutionMonsterList (findMonsterId);

			if (monsterIdList.Count <= 1)
			{
				return;
			} else {
				gameObject.SetActive (true);
			}

			// The arrow and the third cell are only switched on for chains of three or more;
			// shorter chains leave them in whatever active state they already have.
			if (monsterIdList.Count >= 3) {
				arrow.gameObject.SetActive (true);
				userMonsterCells [2].gameObject.SetActive (true);
			}

			for (int i = 0; i < monsterIdList.Count; i++) {
				long monsterId = monsterIdList[i];
				userMonsterCells [i].LoadImage(monsterIdList[i]);
				userMonsterCells [i].DetailEnable = false;
				// The displayed monster itself stays selectable even when neither ownership check
				// finds it.
				if (!albumMonsterDao.IsOwnedByMonsterId (monsterId) && !userMonsterDao.IsOwnedByMonsterId(monsterId) && monsterId != findMonsterId) {
					userMonsterCells [i].SelectEnable = false;
				} else {
					userMonsterCells [i].SelectEnable = true;
				}

				if (monsterId == findMonsterId)
				{
					targetMarkPlayers [i].Play ();
				}

			}

		}

		/// <summary>
		/// For a chain A→B→C searched from B, the backward scan adds A, then B is added, then the
		/// forward scan adds C, and sorting orders the result by ascending id.
		/// </summary>
		private List<long> GetEvolutionMonsterList(long findMonsterId)
		{
			List<long> monsterIdList = new List<long> ();

			ScanFromMonsters (monsterIdList, findMonsterId);
			monsterIdList.Add (findMonsterId);
			ScanToMonsters (monsterIdList, findMonsterId);
			monsterIdList.Sort ();

			return monsterIdList;
		}

		private List<long> ScanFromMonsters(List<long> monsterIdList, long findMonsterId)
		{
			Option< MonsterRecipe > fromMonsterIdByMonsterRecipe = monsterRecipeDao.FindByToMonsterId (findMonsterId);

			if (fromMonsterIdByMonsterRecipe.IsDefined ()) {
				long fromMonsterId = fromMonsterIdByMonsterRecipe.Get().fromMonsterId;
				Debug.Log ("FromMonsterId:" + fromMonsterId);
				monsterIdList.Add (fromMonsterId);
				return ScanFromMonsters (monsterIdList, fromMonsterId);
			} else {
				return monsterIdList;
			}

		}

		private List<long> ScanToMonsters(List<long> monsterIdList, long findMonsterId)
		{
			Option< MonsterRecipe > toMonsterIdByMonsterRecipe = monsterRecipeDao.FindByFromMonsterId (findMonsterId);

			if (toMonsterIdByMonsterRecipe.IsDefined ()) {
				long toMonsterId = toMonsterIdByMonsterRecipe.Get().toMonster.id ;
				Debug.Log ("ToMonsterId:" + toMonsterId);
				monsterIdList.Add (toMonsterId);
				return ScanToMonsters (monsterIdList, toMonsterId);
			} else {
				return monsterIdList;
			}
		}
	}
}
