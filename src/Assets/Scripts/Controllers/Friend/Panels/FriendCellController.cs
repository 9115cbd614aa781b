/*
 * One row of the friend list: Initialize resolves the friend's leader monster against its
 * MonsterParameter and wires the remove button, and Render fills the monster icon, level,
 * nickname, last-login text and skill icons. Initialize must come before Render, since Render
 * reads the wrapped monster that Initialize builds.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using System.Collections.Generic;
using System;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    public class FriendCellController : SelririxMonoBehaviour {
        public UserMonsterCellController userMonsterCellController;
        public Text levelText;
        public Text nameText;
        public SkillIconCellController skill1CellController;
        public SkillIconCellController skill2CellController;
        public SkillIconCellController skill3CellController;
        public SkillIconCellController leaderSkillCellController;
        public Text lastLoginedText;
        public Button removeButton;

        private UserFriend friend;
        private Selririx.Moefan.Models.Entities.WrappedUserMonster wrappedUserMonster;

        public void Initialize(UserFriend friend, Action<UserFriend> onRemove) {
            this.friend = friend;

            MonsterParameterDao dao = new MonsterParameterDao();
            // Get is called on the lookup result without a check, so the leader monster's
            // parameters are expected to exist in the local DAO.
            MonsterParameter monsterParameter = dao.FindBy(this.friend.user.leaderUserMonster.monster).Get();

            wrappedUserMonster = new WrappedUserMonster(
                this.friend.user.leaderUserMonster, monsterParameter
            );

            removeButton.onClick.AddListener(
                delegate {
                    // Uses the stored friend, so the callback receives the same UserFriend this
                    // row was built from.
                    onRemove(this.friend);
                }
            );
        }

        public void Render() {
            userMonsterCellController.SetMonster(wrappedUserMonster);
            userMonsterCellController.LoadImage();
            userMonsterCellController.MarkableProtect = false;
            userMonsterCellController.MarkableFavorite = false;
            userMonsterCellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;

            levelText.text = string.Format("Lv.{0}", this.friend.user.level);
            nameText.text = string.Format("{0}", this.friend.user.nickname);
            lastLoginedText.text = string.Format("最終ログイン：({0})", this.GetLastAccessedTime());

            List<SkillIconCellController> cells = new List<SkillIconCellController>() {
                skill1CellController,
                skill2CellController,
                skill3CellController,
            };
            List<SkillIconCellController> allCells = new List<SkillIconCellController>() {
                skill1CellController,
                skill2CellController,
                skill3CellController,
                leaderSkillCellController,
            };
            // All four icons are cleared first, so a slot with no skill ends up empty rather than
            // keeping an earlier icon.
            foreach (SkillIconCellController cell in allCells) {
                cell.Reset();
            }

            List<UserSkill> skills = wrappedUserMonster.Skills;
            for (int i = 0; i < skills.Count; i++) {
                // Skills map to cells by index; a null entry leaves its cell blank without
                // shifting later skills into it.
                if (skills[i] != null) {
                    cells[i].SetSkill(skills[i]);
                }
            }
            Option<UserSkill> leaderSkill = wrappedUserMonster.LeaderSkill;
            if (leaderSkill.IsDefined()) {
                leaderSkillCellController.SetSkill(leaderSkill.Get());
            }
        }

        /// <summary>
        /// Reports only the largest non-zero unit of the time since last access: 1 day 5 hours
        /// gives 1日前, 3 hours 40 minutes gives 3時間前, 45 minutes gives 45分前, and under a minute
        /// gives たった今. Hours and minutes are TimeSpan components, not totals, and a future time
        /// yields negative components printed as they are.
        /// </summary>
        private string GetLastAccessedTime() {
            System.TimeSpan span = System.DateTime.Now - this.friend.user.LastAccessedTime;

            if (span.Days != 0) {
                return string.Format("{0}日前", span.Days);
            }
            if (span.Hours != 0) {
                return string.Format("{0}時間前", span.Hours);
            }
            if (span.Minutes != 0) {
                return string.Format("{0}分前", span.Minutes);
            }
            return "たった今";
        }
    }
}
