/*
 * Shows a team-building screen: a row of monster cells, a separate friend cell and a leader-skill
 * panel. Initialize must run first; it builds OrganizedMonsterCells from the front of
 * OrganizeMonsterCells, fills them from a saved team looked up through the DAOs, and hooks each
 * cell's tap. After that, the add, remove and bulk-set methods change cells by position. Every
 * query matches monsters with IsSameMonster. Cell 0 is the leader, so any change to it refreshes
 * the skill panel through SetLeaderSkillText.
 */
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.TeamOrganization {

	public class TeamOrganizationLayoutController : Selririx.Framework.SelririxMonoBehaviour {
		public List<UserMonsterCellController> OrganizeMonsterCells;
		public UserMonsterCellController FriendUserMonsterCell;
		public Image leaderSkillLabelImage;
		public Text leaderSkillNameText;
		public Text leaderSkillDescriptionText;
		/// <summary>
		/// Receives the monster of a tapped cell from OnCellTap, and only when that cell holds a
		/// monster.
		/// </summary>
		public System.Action<WrappedUserMonster> onCellTap;

		/// <summary>
		/// Holds the passed capacity minus one, which is the number of cells Initialize takes into
		/// OrganizedMonsterCells.
		/// </summary>
		private int teamCapacity;

		private WrappedUserMonster friendUserMonster;

		private readonly string NonLeaderSkillText = "なし"; 

		/// <summary>
		/// The active subset of OrganizeMonsterCells. Every method other than Initialize iterates
		/// this list, so none of them works before Initialize runs.
		/// </summary>
		public List<UserMonsterCellController> OrganizedMonsterCells
		{
			get;
			private set;
		}


		/// <summary>
		/// With capacity 5, this.teamCapacity is 4, so cells 0 to 3 are used. OrganizeMonsterCells
		/// needs at least that many entries. Each saved detail goes to the cell whose index equals
		/// its priority. Priorities with no detail, or whose user monster is not found, leave that
		/// cell as it was.
		/// </summary>
		public void Initialize(int teamCapacity, Utils.Option<Models.Entities.TeamOrganization> teamOrgnaization) {
			this.teamCapacity = teamCapacity - 1;

			OrganizedMonsterCells = new List<UserMonsterCellController>();
			// The panel starts in the no-skill text state and is only overwritten when a leader is
			// loaded into cell 0.
			leaderSkillNameText.text = NonLeaderSkillText;
			leaderSkillDescriptionText.text = string.Empty;

			List<TeamOrganizationDetail> teamOrganizationDetailList = new List<TeamOrganizationDetail>();
			if (teamOrgnaization.IsDefined()) {
				Models.Entities.TeamOrganization teamOrgani = teamOrgnaization.Get();
				teamOrganizationDetailList = teamOrgani.details;
			}

			UserMonsterDao userMonsterDao = new UserMonsterDao();
			MonsterParameterDao monsterParameterDao = new MonsterParameterDao();

			// Each call adds another OnCellTap handler to the cells' onTap.
			for (int i = 0; i < this.teamCapacity; i++) {
				UserMonsterCellController cell = this.OrganizeMonsterCells[i];
				OrganizedMonsterCells.Add(cell);
				cell.onTap += OnCellTap;

				Utils.Option<TeamOrganizationDetail> teamOrgnaDetail =
					 teamOrganizationDetailList
					.Filter(l => l.priority == i)
					.FirstOption();

				if (teamOrgnaDetail.IsDefined()) {
					TeamOrganizationDetail teamOrganizationDetail = teamOrgnaDetail.Get();

					Utils.Option<UserMonster> userMonster = userMonsterDao.FindById(teamOrganizationDetail.userMonsterId);
					if (userMonster.IsDefined()) {
						UserMonster um = userMonster.Get();
						Utils.Option<MonsterParameter> monster = monsterParameterDao.FindBy(um.monster);

						cell.SetMonster(new WrappedUserMonster(um, monster.Get()));
						cell.MarkableProtect = false;
						cell.MarkableFavorite = false;
						cell.DetailEnable = true;
						cell.LoadImage();

						if (i == 0) {
							SetLeaderSkillText(cell);
						}
					}
				}
			}
		}

		public void SetFriendMonster(WrappedUserMonster friendUserMonster) {
			this.friendUserMonster = friendUserMonster;
			this.FriendUserMonsterCell.SetMonster(friendUserMonster);
			this.FriendUserMonsterCell.MarkableProtect = false;
			this.FriendUserMonsterCell.MarkableFavorite = false;
			this.FriendUserMonsterCell.DetailEnable = true;
			this.FriendUserMonsterCell.LoadImage();
		}

		/// <summary>
		/// Returns true only when every cell is filled and none holds this monster. An empty cell
		/// or a duplicate returns false, and an empty list returns true.
		/// </summary>
		public bool IsFullCapacity(WrappedUserMonster monster) {
			foreach (UserMonsterCellController cell in OrganizedMonsterCells) {
				if (!cell.IsSet()) {
					return false;
				}
				//Monsterが同じかどうか
				if (cell.WrappedUserMonster.IsSameMonster(monster)) {
					return false;
				}
			}
			return true;
		}

		/// <summary>
		/// Scans from the leader cell. A cell already holding this monster ends the call. Otherwise
		/// the first empty cell gets the monster. When every cell is filled, nothing changes.
		/// </summary>
		public void AddMonster(UserMonsterCellController cellController, WrappedUserMonster monster) {
			for (int i = 0; i < OrganizedMonsterCells.Count; i++) {
				UserMonsterCellController cell = OrganizedMonsterCells[i];

				//配置済みで同じManでない場合空の場所にセットする
				if (cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster)) {
					return;
				}

				if (cell.IsSet() == false) {
					cell.SetMonster(monster);
					cell.LoadImage();
					if (i == 0) {
						SetLeaderSkillText(cell);
					}
					return;
				}

			}
		}

		/// <summary>
		/// Matches entries to cells by index, so the list needs at least as many entries as there
		/// are cells. Images load through AutoImageLoad rather than LoadImage. The leader panel is
		/// refreshed even when cell 0 is cleared.
		/// </summary>
		public void SetMonsters(List<Utils.Option<WrappedUserMonster>> cellControllers) {
			for (int i = 0; i < OrganizedMonsterCells.Count; i++) {
				UserMonsterCellController cell = OrganizedMonsterCells[i];
				Utils.Option<WrappedUserMonster> UserMonster = cellControllers[i];
				if (UserMonster.IsDefined()) {
                    cell.AutoImageLoad = true;
					cell.SetMonster(UserMonster.Get());
				} else {
					cell.UnSet();
				}
				if (i == 0) {
					SetLeaderSkillText(cell);
				}
			}
		}

		/// <summary>
		/// Does not stop at the first match, so every cell holding the monster is cleared.
		/// </summary>
		public void RemoveMonster(WrappedUserMonster monster) {
			for (int i = 0; i < OrganizedMonsterCells.Count; i++) {
				UserMonsterCellController cell = OrganizedMonsterCells[i];

				// ワンパス
				if (cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster)) {
					cell.UnSet();
					if (i == 0) {
						SetLeaderSkillText(cell);
					}
				}
			}
		}

		public bool Exists(WrappedUserMonster monster) {
			foreach (UserMonsterCellController cell in OrganizedMonsterCells) {
				if (cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster)) {
					return true;
				}
			}
			return false;
		}

		/// <summary>
		/// Throws when OrganizedMonsterCells is empty.
		/// </summary>
		public bool IsLeaderSetMonster(WrappedUserMonster monster) {
			UserMonsterCellController cell = OrganizedMonsterCells[0];
			return cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster);
		}

		/// <summary>
		/// Gives the slot index, where 0 is the leader, or -1 when the monster is not placed.
		/// </summary>
		public int GetSelectedNumber(WrappedUserMonster monster) {
			for (int i = 0; i < OrganizedMonsterCells.Count; i++) {
				UserMonsterCellController cell = OrganizedMonsterCells[i];
				if (cell.IsSet() && cell.WrappedUserMonster.IsSameMonster(monster)) {
					return i;
				}
			}
			return -1;
		}

		public void OnCellTap(UserMonsterCellController monsterCellController) {
			if (monsterCellController.IsSet() && onCellTap != null) {
				onCellTap(monsterCellController.WrappedUserMonster);
			}
		}

		/// <summary>
		/// Picks one of three panel states. A locked skill is shown in gray and an unlocked one in
		/// white. In both cases the name and description come from the monster's leaderSkill, not
		/// from the user skill. With no monster or no leader skill, the panel shows the placeholder
		/// text in gray.
		/// </summary>
		private void SetLeaderSkillText(UserMonsterCellController cell) {
			if (cell.IsSet() && cell.WrappedUserMonster.LeaderSkill.IsDefined()) {
				UserSkill skill = cell.WrappedUserMonster.LeaderSkill.Get();

				// スキルは解除されている場合は通常より暗い表示にする
				// ロジック部も適用外になる想定
				if (skill.IsLocked()) {
					leaderSkillLabelImage.color = Color.gray;
					leaderSkillNameText.text = cell.WrappedUserMonster.Monster.leaderSkill.name;
					leaderSkillNameText.color = Color.gray;
					leaderSkillDescriptionText.text = cell.WrappedUserMonster.Monster.leaderSkill.description;
					leaderSkillDescriptionText.color = Color.gray;
				} else {
					leaderSkillLabelImage.color = Color.white;
					leaderSkillNameText.text = cell.WrappedUserMonster.Monster.leaderSkill.name;
					leaderSkillNameText.color = Color.white;
					leaderSkillDescriptionText.text = cell.WrappedUserMonster.Monster.leaderSkill.description;
					leaderSkillDescriptionText.color = Color.white;
				}
			} else {
				// なしの場合
				leaderSkillLabelImage.color = Color.gray;
				leaderSkillNameText.text = NonLeaderSkillText;
				leaderSkillNameText.color = Color.gray;
				leaderSkillDescriptionText.text = "なし";
				leaderSkillDescriptionText.color = Color.gray;
			}
		}
	}
}
