/*
 * Shows one skill as a selectable icon with an optional level label. SetSkill enables the button
 * and fills in the icon and the "Lv.n" text. Reset clears the skill, the selection and the label,
 * and disables the button. A tap raises onSkillChange with this icon.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using System;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class MonsterListSkillIconController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Image selectedImage;
        public Image iconImage;
        public Button button;
        public Text level;

        private bool selected;
        private UserSkill skill;

        public event Action<MonsterListSkillIconController> onSkillChange = s => {
        };

        public bool Selected
        {
            get
            {
                return this.selected;
            }
            set
            {
                // The highlight image follows the flag directly.
                this.selected = value;
                this.selectedImage.enabled = this.selected;
            }
        }

        public UserSkill Skill
        {
            get
            {
                return this.skill;
            }
            private set
            {
                this.skill = value;
            }
        }

        public void SetSkill(UserSkill skill)
        {
            this.button.interactable = true;
            // The level Text may be left unassigned, so every use of it is null-checked.
            if (this.level != null)
            {
                this.level.enabled = true;
            }

            this.Skill = skill;
            this.iconImage.overrideSprite = BattleResourceManager.Instance.LoadSkillIcon(skill, false);
            if (this.level != null)
            {
                this.level.text = string.Format("Lv.{0}", skill.level);
            }
        }

        /// <summary>
        /// Unity also calls a method with this name in the editor when the component is added or
        /// reset from the inspector.
        /// </summary>
        public void Reset()
        {
            this.Selected = false;
            this.button.interactable = false;
            if (this.level != null)
            {
                this.level.enabled = false;
            }

            this.Skill = null;
            this.iconImage.overrideSprite = null;
            if (this.level != null)
            {
                this.level.text = string.Empty;
            }
        }

        public void OnTap()
        {
            this.onSkillChange(this);
        }
    }
}
