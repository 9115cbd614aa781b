/*
 * Drives the quest-preparation panel where the player picks team members from a scrolling monster
 * list, keeping the list's check marks in step with a TeamOrganizationLayoutController supplied by
 * the caller. Initalize must run first to create the list. Show then binds the layout and confirm
 * controllers. On the first Show the list is initialized and only its ready callback marks the
 * cells, while later calls mark them at once. Each Show records the team slots so Revert can
 * restore them, taps toggle membership, and a commit is forwarded to the confirm controller only
 * when the first team slot is filled.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Controllers.TeamOrganization;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.QuestPreparation
{
	public class QuestPreparationMemberSelectController : SelririxMonoBehaviour
	{
		public GameObject userMonsterListPrefab;
		public GameObject monsterListObject;

		/// <summary>
		/// Assigned by each Show call and read by every other method that touches the team, so
		/// taps, commits and reverts need a prior Show.
		/// </summary>
		TeamOrganizationLayoutController teamOrganizationLayoutController;
        QuestPreparationConfirmController questPreparationConfirmController;
        /// <summary>
        /// Holds one entry per team slot, Some for a filled slot and None for an empty one, so
        /// Revert restores slot positions as well as members.
        /// </summary>
        List<Option<WrappedUserMonster>> beforeTeamLayoutMonsters;

		UserMonsterListController userMonsterListController;
		bool isIntialized = false;

		public void Initalize()
		{
			// Passing false to SetParent makes the new list take the parent's layout instead of
			// keeping its prefab world position.
			GameObject userMonsterListObject = Instantiate(userMonsterListPrefab);
			userMonsterListObject.transform.SetParent(monsterListObject.transform, false);
			userMonsterListController = userMonsterListObject.GetComponent<UserMonsterListController>();
		}

		public void OnCellTap(UserMonsterCellController tapedCell)
		{
			// When IsFullCapacity returns true for the tapped monster the tap does nothing.
			// Otherwise it toggles: a monster already in a filled slot is removed and unmarked,
			// and any other monster is added and marked.
			if (!teamOrganizationLayoutController.IsFullCapacity(tapedCell.WrappedUserMonster))
			{
				Option<UserMonsterCellController> teamCell = teamOrganizationLayoutController.OrganizedMonsterCells.Filter(t => t.IsSet()).FindOption(t => t.WrappedUserMonster.IsSameMonster(tapedCell.WrappedUserMonster));

				if (teamCell.IsDefined())
				{
					teamOrganizationLayoutController.RemoveMonster(tapedCell.WrappedUserMonster);
					RemoveCheckedMark(tapedCell);
				}
				else
				{
					teamOrganizationLayoutController.AddMonster(tapedCell, tapedCell.WrappedUserMonster);
					AddCheckedMark(tapedCell);
				}
			}
		}

		public void Show(QuestPreparationConfirmController questPreparationConfirmController, TeamOrganizationLayoutController teamOrganizationLayoutController)
		{
			gameObject.SetActive(true);

            this.questPreparationConfirmController = questPreparationConfirmController;
			this.teamOrganizationLayoutController = teamOrganizationLayoutController;

			if (!isIntialized)
			{
				// This runs on the first Show only. The empty action is the first callback. The
				// second runs once the list is ready: it enables protect and favorite marks and
				// detail on every cell, then marks the cells. OnCellTap becomes the tap handler.
				userMonsterListController.Initialize(UserMonsterListController.FilterMode.Quest, () => { }, () =>
				{
					userMonsterListController.Cells.ForEach(l =>
					{
						l.MarkableProtect = true;
						l.MarkableFavorite = true;
						l.DetailEnable = true;
					});

					Show();
				}, OnCellTap);

				isIntialized = true;
			}
			else
			{
				Show();
			}
		}

		void Show()
		{
			foreach (UserMonsterCellController cell in userMonsterListController.Cells)
			{
				if (teamOrganizationLayoutController.Exists(cell.WrappedUserMonster))
				{
					AddCheckedMark(cell);
				}
				else
				{
					RemoveCheckedMark(cell);
				}
			}

			// Rebuilt on every Show, so Revert returns to the team as it was when the panel was
			// last opened, not when it was first opened.
			beforeTeamLayoutMonsters = new List<Option<WrappedUserMonster>>();

			foreach (UserMonsterCellController cell in teamOrganizationLayoutController.OrganizedMonsterCells)
			{
				if (cell.IsSet())
				{
					beforeTeamLayoutMonsters.Add(new Some<WrappedUserMonster>(cell.WrappedUserMonster));
				}
				else
				{
					beforeTeamLayoutMonsters.Add(new None<WrappedUserMonster>());
				}
			}

			PlayAnimation(true);
		}

		public void Hide()
		{
			PlayAnimation(false);
		}

		void AddCheckedMark(UserMonsterCellController cell)
		{
			// The leader gets only the leader mark. Other cells get a number only when
			// GetSelectedNumber returns an index, and it is shown one-based, so index 0 displays 1
			// and -1 leaves the cell unmarked.
			if (teamOrganizationLayoutController.IsLeaderSetMonster(cell.WrappedUserMonster))
			{
				cell.LeaderChecked = true;
			}
            else
            {
                int selectedIndex = teamOrganizationLayoutController.GetSelectedNumber(cell.WrappedUserMonster);

                if (selectedIndex != -1)
                {
                    cell.NumberChecked = true;
                    cell.SetNumber(selectedIndex + 1);
                }
            }
		}

		void RemoveCheckedMark(UserMonsterCellController cell)
		{
			cell.LeaderChecked = false;
			cell.NumberChecked = false;
		}

		void PlayAnimation(bool isIn, Action callback = null)
		{
			BasicTweenPlayer player = GetComponent<BasicTweenPlayer>();

			if (isIn)
			{
				player.Play("In", callback);
			}
			else
			{
				player.Play("RightOut", callback);
			}
		}

		public void OnMemberSelectCommit()
		{
			// Slot 0 must be filled. If it is empty, a dialog opens and the commit is not
			// forwarded.
			if (!teamOrganizationLayoutController.OrganizeMonsterCells[0].IsSet())
			{
				ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenDialogPopupWindow("確認", "リーダーのモン娘は必ず設定してください。", (Action)null);
				return;
			}

			questPreparationConfirmController.OnMemberSelectCommit();
		}

		public void Revert()
		{
			teamOrganizationLayoutController.SetMonsters(beforeTeamLayoutMonsters);
		}

        public void OnSortOptionChange(MonsterListSortOptionGroupController monsterListSortOptionGroupController, MonsterListSortOptionController monsterListSortOptionController)
        {
            // Only cells with a monster set are sorted and moved, so unset cells stay ahead of
            // them in the parent.
            List<UserMonsterCellController> organizedMonsterCells = userMonsterListController.Cells.Filter(l => l.IsSet());
            List<WrappedUserMonster> organizedMonsters = organizedMonsterCells.Map(l => l.WrappedUserMonster);

            monsterListSortOptionController.Sort(organizedMonsters);

            // Moving each matching cell to the last sibling, in list order, leaves the set cells
            // at the end of their parent in that order. For example, with the list sorted as A, B,
            // C, A moves last, then B after A, then C after B.
            foreach (WrappedUserMonster m in organizedMonsters)
            {
                UserMonsterCellController c = organizedMonsterCells.Find(l => l.WrappedUserMonster.IsSameMonster(m));
                c.gameObject.transform.SetAsLastSibling();
                ApplyCurrentInfoType(monsterListSortOptionController, c);
            }
        }

        private void ApplyCurrentInfoType(MonsterListSortOptionController monsterListSortOptionController, UserMonsterCellController cellController)
        {
            // An Element sort shows the level-or-rarity info, and kinds not listed here leave
            // InfoType unchanged.
            switch (monsterListSortOptionController.GetKind())
            {
                case MonsterListSortOptionController.Kind.Level:
                    cellController.InfoType = UserMonsterCellController.Info.Level;
                    break;

                case MonsterListSortOptionController.Kind.Rarity:
                    cellController.InfoType = UserMonsterCellController.Info.Rarity;
                    break;

                case MonsterListSortOptionController.Kind.Element:
                    cellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;
                    break;
            }
        }

		public List<UserMonsterCellController> GetCells()
		{
			return userMonsterListController.Cells;
		}
	}
}
