/*
 * Displays one skill slot. SetSkill stores a UserSkill, enables the button and refreshes the icon
 * and lock state; Reset returns the slot to empty; OnTap forwards taps to onTap subscribers.
 * SetLevelText shows the level label only when ShowLevelText is true, a skill is set, and the
 * caller passes true, which SetLocked does only when unlocking. The icon sprite is reloaded only
 * when the skill object changes, tracked through currentSkill.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common {
    public class SkillIconCellController : SelririxMonoBehaviour {
        /* field */

        public Image iconImage;
        public Text levelText;
        public GameObject skillLockObject;
        public GameObject selectedObject;
        public Button button;
        private bool showLevelText = false;
        public UserSkill UserSkill;
        /// <summary>
        /// Last skill whose icon was loaded; ResetDisplay compares it with != to skip reloading.
        /// </summary>
        private Skill currentSkill;

        /* event */

        public event System.Action<SkillIconCellController> onTap;

        /* property */

        public bool ShowLevelText
        {
            get
            {
                return showLevelText;
            }
            set
            {
                // Setting the property re-runs SetLevelText at once, so switching it on shows the
                // level right away if a skill is set.
                showLevelText = value;
                SetLevelText(showLevelText);
            }
        }

        /* method */

        void Awake() {
            // Starts with everything hidden and the button non-interactive; button may be
            // unassigned, hence the null checks here and in the other methods.
            skillLockObject.SetActive(false);
            selectedObject.SetActive(false);
            levelText.gameObject.SetActive(false);
            ShowLevelText = false;
            if (button != null) {
                button.interactable = false;
            }
            SetSelected(false);
        }

        public void SetSkill(Skill skill, int index) {
            // Builds a UserSkill from the plain skill and index, then takes the normal SetSkill
            // path.
            SetSkill(UserSkill.CreateBySkill(skill, index));
        }


        public void SetSkill(UserSkill userSkill) {
            UserSkill = userSkill;
            if (button != null) {
                button.interactable = true;
            }
            ResetDisplay();
        }


        public void SetSelected(bool selected) {
            selectedObject.SetActive(selected);
        }


        public void Show() {
            gameObject.SetActive(true);
        }


        public void Hide() {
            gameObject.SetActive(false);
        }


        public void OnTap() {
            if (onTap != null) {
                onTap(this);
            }
        }


        private void ResetDisplay() {
            // The sprite lookup runs only when the skill changed, so setting the same skill again
            // keeps the current icon.
            if (currentSkill != UserSkill.skill) {
                Sprite icon = BattleResourceManager.Instance.LoadSkillIcon(UserSkill.skill, false);
                iconImage.overrideSprite = icon;
                currentSkill = UserSkill.skill;
            }
            // Lock state is re-applied every time, which also updates the gray-out and the level
            // label.
            SetLocked(UserSkill.IsLocked());
        }
        /// <summary>
        /// Clearing currentSkill makes the next SetSkill reload the icon, even for the same skill.
        /// </summary>
        public void Reset() {
            SetSelected(false);
            if (button != null) {
                button.interactable = false;
            }
            SetLevelText(false);
            UserSkill = null;
            currentSkill = null;
            iconImage.overrideSprite = null;
            skillLockObject.SetActive(false);
            SetGrayout(false);
        }
        /// <summary>
        /// Shows the label regardless of ShowLevelText or the lock state.
        /// </summary>
        public void SetLevel(int level) {
            levelText.gameObject.SetActive(true);
            levelText.text = "Lv.{0}".Formats(level);
        }

        void SetLevelText(bool show) {
            // show is the caller's request, and the label also needs ShowLevelText and a skill;
            // SetLocked(false) with ShowLevelText false keeps the label hidden.
            if (show && ShowLevelText && UserSkill != null) {
                SetLevel(UserSkill.level);
            } else {
                levelText.gameObject.SetActive(false);
            }
        }

        /// <summary>
        /// Locking shows the lock overlay, grays the icon and hides the level; unlocking undoes the
        /// first two and shows the level only if SetLevelText allows it.
        /// </summary>
        public void SetLocked(bool locked) {
            skillLockObject.SetActive(locked);
            SetGrayout(locked);
            SetLevelText(!locked);
        }

        public void SetGrayout(bool grayout) {
            if (grayout) {
                iconImage.color = Color.gray;
            } else {
                iconImage.color = Color.white;
            }
        }
    }
}
