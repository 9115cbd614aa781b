/*
 * Plays the skill level-up sequence after a monster is enhanced. Initialize fills the skill icon
 * cells from the before-state monster, selects the first cell and stores both states. FadeIn plays
 * the "In" tween. Render then walks the regular skills in order; for each skill whose level rose,
 * it restarts the icon's tween, adds a flash object, shows that skill's details and counts the
 * level up step by step. Initialize must run before Render, because the coroutine reads the stored
 * monsters and SkillChange reads the combined icon list.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Object = UnityEngine.Object;
using Selririx.Moefan.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.MonsterList.Enhancement
{
    public class MonsterSkillLevelUpDirectionController : SelririxMonoBehaviour
    {
        public List<SkillIconCellController> skillIconCellControllers;
        public SkillIconCellController leaderSkillIconCellController;
        public SkillLevelInfoListController skillLevelInfoListController;
        public Text skillNameText;
        public Text skillDescriptionText;
        public Text recastTurnText;
        public Color upperLevelColor;
        public Material iconMaterial;
        public GameObject flashPrefab;

        private BasicTweenPlayer tweenPlayer;
        private WrappedUserMonster beforeUserMonster;
        private WrappedUserMonster afterUserMonster;
        /// <summary>
        /// Holds the regular skill cells plus the leader cell, so SkillChange can clear the
        /// selection on every cell; it is built in Initialize.
        /// </summary>
        private List<SkillIconCellController> allSkillIcons;

        void Awake()
        {
            tweenPlayer = GetComponent<BasicTweenPlayer>();
        }

        public void Initialize(WrappedUserMonster beforeUserMonster, WrappedUserMonster afterUserMonster)
        {
            allSkillIcons = new List<SkillIconCellController>();
            allSkillIcons.AddRange(skillIconCellControllers);
            allSkillIcons.Add(leaderSkillIconCellController);

            List<UserSkill> beforeSkills = beforeUserMonster.Skills;
            // Cells are indexed by the before monster's skill order, so there must be at least as
            // many cells as skills.
            for (int index = 0; index < beforeSkills.Count; index++)
            {
                var skillIconCell = skillIconCellControllers[index];
                skillIconCell.SetSkill(beforeSkills[index]);
            }
            beforeUserMonster.LeaderSkill.Each(s => leaderSkillIconCellController.SetSkill(s));
            // Shows the first regular cell's skill by default, which needs at least one cell and
            // must come after allSkillIcons is filled.
            SkillChange(skillIconCellControllers[0]);

            this.beforeUserMonster = beforeUserMonster;
            this.afterUserMonster = afterUserMonster;
        }

        public void FadeIn(Action callback)
        {
            tweenPlayer.Play("In", callback);
        }

        public void Render(Action callback)
        {
            StartCoroutine(RenderSkillLevelUps(callback));
        }

        private IEnumerator RenderSkillLevelUps(Action callback)
        {
            List<UserSkill> beforeSkills = beforeUserMonster.Skills;
            List<UserSkill> afterSkills = afterUserMonster.Skills;

            // Only regular skills are compared, matched by index, and the leader cell is never
            // animated here. afterSkills must be at least as long as beforeSkills.
            for (int index = 0; index < beforeSkills.Count; index++)
            {
                UserSkill beforeSkill = beforeSkills[index];
                UserSkill afterSkill = afterSkills[index];
                SkillIconCellController iconController = skillIconCellControllers[index];
                if (beforeSkill.level < afterSkill.level)
                {
                    // Each upgraded icon gets its own copy of the shared material, so changing one
                    // icon's material leaves the others and the asset untouched.
                    iconController.iconImage.material = new Material(iconMaterial);
                    var iconTweenPlayer = iconController.iconImage.gameObject.GetComponent<BasicTweenPlayer>();
                    iconTweenPlayer.StopCurrent();
                    iconTweenPlayer.Play();
                    var flashObj = Instantiate(flashPrefab);
                    iconTweenPlayer.gameObject.AppendChild(flashObj, false);
                    SkillChange(iconController);
                    AudioManager.PlayForSE(SEKey.GachaSE4);
                    // Waits for this skill's whole count-up plus a 0.3 second pause before the
                    // next skill, so upgrades play one at a time; callback fires once, after the
                    // loop.
                    yield return StartCoroutine(RenderSkillLevleUp(iconController, beforeSkill.level, afterSkill.level));
                    yield return new WaitForSeconds(0.3f);
                }
            }

            callback();
        }

        private IEnumerator RenderSkillLevleUp(SkillIconCellController iconController, int beforeLevel, int afterLevel)
        {
            int currentLevel = beforeLevel;
            // Shows every intermediate level: going from 2 to 5 it sets 3, 4 and 5, waiting 0.2
            // seconds after each, 0.6 seconds in all; equal levels do nothing.
            while (currentLevel < afterLevel)
            {
                currentLevel++;
                iconController.SetLevel(currentLevel);
                yield return new WaitForSeconds(0.2f);
            }
        }

        private void SkillChange(SkillIconCellController monsterListSkillIconController)
        {
            var skill = monsterListSkillIconController.UserSkill;

            skillNameText.text = skill.name;
            recastTurnText.text = "{0}".Formats(skill.recast);
            skillDescriptionText.text = skill.description;
            foreach (var allSkillIcon in allSkillIcons)
            {
                allSkillIcon.SetSelected(false);
            }
            monsterListSkillIconController.SetSelected(true);

            skillLevelInfoListController.Reset();
            // Lists levels above 1 only and flags those the cell's skill has not reached: a skill
            // at level 3 with levels 1 to 5 gives entries 2 and 3 unflagged and entries 4 and 5
            // flagged.
            foreach (var skillLevel in monsterListSkillIconController.UserSkill.skill.levels)
            {
                if (skillLevel.level > 1)
                {
                    skillLevelInfoListController.SetSkillLevelInfo(skillLevel.level, skillLevel.description.ToString(), skill.level < skillLevel.level);
                }
            }
        }
    }
}
