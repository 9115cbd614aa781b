/*
 * Abstract base for cells that show one user. A subclass's Initialize calls SetUser to store the
 * user and build a WrappedUserMonster for the leader monster from its MonsterParameter. The owner
 * then calls Render to fill the monster cell and the level, name and last-login texts. Render
 * reads the fields SetUser fills, so SetUser must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Friend.Panels {
    // ユーザー (リーダーモンスター、レベル、名前、最終ログイン) を表示するセル
    public abstract class SimpleUserCellController : SelririxMonoBehaviour {
        public UserMonsterCellController userMonsterCellController;
        public Text levelText;
        public Text nameText;
        public Text lastLoginedText;

        private SimpleUser user;
        /// <summary>
        /// Built once in SetUser and handed to the monster cell on every Render.
        /// </summary>
        private WrappedUserMonster wrappedUserMonster;

        protected void SetUser(SimpleUser user) {
            this.user = user;

            MonsterParameterDao dao = new MonsterParameterDao();
            MonsterParameter monsterParameter = dao.FindBy(this.user.leaderUserMonster.monster).Get();
            wrappedUserMonster = new WrappedUserMonster(this.user.leaderUserMonster, monsterParameter);
        }

        public void Render() {
            userMonsterCellController.SetMonster(wrappedUserMonster);
            userMonsterCellController.LoadImage();
            userMonsterCellController.MarkableProtect = false;
            userMonsterCellController.MarkableFavorite = false;
            // Protect and favorite marks are turned off because these cells show another player's
            // monster.
            userMonsterCellController.InfoType = UserMonsterCellController.Info.LevelOrRarity;

            levelText.text = string.Format("Lv.{0}", this.user.level);
            nameText.text = string.Format("{0}", this.user.nickname);
            lastLoginedText.text = string.Format("最終ログイン：({0})", this.GetLastAccessedTime());
        }

        /// <summary>
        /// Picks the largest nonzero unit of the elapsed time. For example, 2 days 5 hours gives
        /// 2日前, 3 hours 40 minutes gives 3時間前, and under one minute gives たった今.
        /// </summary>
        private string GetLastAccessedTime() {
            // Elapsed time is measured against local DateTime.Now at the moment Render runs, so
            // the text does not update by itself afterwards.
            TimeSpan span = DateTime.Now - this.user.LastAccessedTime;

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
