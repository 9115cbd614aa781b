/*
 * Shows a monster's three skills and its leader skill as tappable icons, and fills the name,
 * recast and description texts plus a list of higher-level entries for the tapped icon. Start
 * subscribes OnSkillChange to the tap event of all four icons. SetMonster builds the two icon
 * lists, resets every icon and the level list, and then fills icons from the wrapper.
 * SetDefaultSkill and ResetSelected use those lists, so SetMonster has to run before either of
 * them.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Controllers.MonsterList;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    /// <summary>
    /// モンスター（リーダー）のスキル関連情報を表示するだけのクラス
    /// </summary>
    /// <remarks>
    /// ※リーダーのスキルを表示するだけなので、単方向バインディングのみ！
    /// </remarks>
    public class MonsterSkillSetController : SelririxMonoBehaviour
    {
        // 1~3スキル
        public SkillIconCellController skill1IconCell;
        public SkillIconCellController skill2IconCell;
        public SkillIconCellController skill3IconCell;
        // Leader Skill
        public SkillIconCellController leaderSkillIconCell;

        // Skill アイコンリスト
        List<SkillIconCellController> skillIcons;
        // Leader Skill を含む全アイコンリスト
        List<SkillIconCellController> allSkillIcons;

        // スキル
        public Text skillName;
        public Text recastTurn;
        public Text skillDescription;

        public SkillLevelInfoListController skillLevelInfoListController;

        /// <summary>
        /// Unity calls this once, so the tap handlers are attached a single time even if SetMonster
        /// is called again for another monster.
        /// </summary>
        void Start() 
        {
            skill1IconCell.onTap += OnSkillChange;
            skill2IconCell.onTap += OnSkillChange;
            skill3IconCell.onTap += OnSkillChange;
            leaderSkillIconCell.onTap += OnSkillChange;

            skill1IconCell.button.interactable = true;
            skill2IconCell.button.interactable = true;
            skill3IconCell.button.interactable = true;
            leaderSkillIconCell.button.interactable = true;            
        }

        /// <summary>
        /// The lists are rebuilt on every call, and AllReset clears whatever the previous monster
        /// left in the icons before the new skills are set.
        /// </summary>
        public void SetMonster(WrappedUserMonster wrappedUserMonster) 
        {
            // Skill
            skillIcons = new List<SkillIconCellController> { skill1IconCell, skill2IconCell, skill3IconCell, };
            // Leader Skill
            allSkillIcons = new List<SkillIconCellController> { skill1IconCell, skill2IconCell, skill3IconCell, leaderSkillIconCell };

            this.gameObject.SetActive(true);

            // スキルリセット
            AllReset();
            
            // スキルをセット
            var skills = wrappedUserMonster.Skills;
            // Entry i of Skills goes to icon i, so the list is expected to hold no more than three
            // entries. A null entry leaves its icon in the state AllReset left it in.
            for (int i = 0; i < skills.Count; i++) 
            {
                if (skills[i] != null)
                {
                    skillIcons[i].SetSkill(skills[i]);
                }
            }

            // Leader Skill をセット
            Option<UserSkill> leaderSkill = wrappedUserMonster.LeaderSkill;
            // Without a leader skill, the leader icon stays reset and tapping it clears the texts
            // through the null branch of OnSkillChange.
            if (leaderSkill.IsDefined())
            {
                leaderSkillIconCell.SetSkill(leaderSkill.Get());
            }
        }

        // Skill タップ時の表示反映処理
        private void OnSkillChange(SkillIconCellController skillIconCellController) 
        {
            var userSkill = skillIconCellController.UserSkill;            
            // An icon with no skill only clears the three texts. The earlier selection highlight
            // and the level list stay as they were, because the method returns before either is
            // touched.
            if (userSkill == null)
            {
                this.skillName.text = String.Empty;
                this.recastTurn.text = String.Empty;
                this.skillDescription.text = String.Empty;
                return;
            }

            this.skillName.text = userSkill.name;
            this.recastTurn.text = "{0}".Formats(userSkill.recast);
            this.skillDescription.text = userSkill.description;

            //全てのIconを未選択状態にする
            ResetSelected();

            //タップした見た目に切り替える
            skillIconCellController.SetSelected(true);

            // スキルレベル情報表示初期化
            skillLevelInfoListController.Reset();

            // レベルの高いスキル説明表示
            foreach (var skillLevel in skillIconCellController.UserSkill.skill.levels)
            {
                // Level 1 is skipped because its text is already the main description. Each higher
                // entry is flagged when the user has not reached it: with user level 2 and entries
                // 2, 3 and 4, the flags are false, true and true.
                if (skillLevel.level > 1)
                {
                    skillLevelInfoListController.SetSkillLevelInfo(skillLevel.level, skillLevel.description.ToString(), userSkill.level < skillLevel.level);
                }
            }
        }

        // リーダー選択初期スキルを選択状態にする
        public void SetDefaultSkill()
        {
            // After SetMonster the list always holds three icons, so this picks the first skill
            // icon. Before SetMonster the list is still null.
            if (skillIcons.Count > 0)
            {
                OnSkillChange(skillIcons[0]);
            }
        }

        // 全て未選択にする
        public void ResetSelected() 
        {
            foreach(var skillIcon in allSkillIcons) 
            {
                skillIcon.SetSelected(false);
            }
        }

        // 全てリセットする
        private void AllReset() 
        {
            // This covers the leader icon too, and it turns the level text on for all four icons.
            foreach(var skillIcon in allSkillIcons) 
            {
                skillIcon.Reset();
                skillIcon.ShowLevelText = true;
            }
            
            // スキルレベル詳細初期化
            skillLevelInfoListController.Reset();
        }
    }
}
