/*
 * Shows a level label as "Lv. n" or "Lv.MAX" and can pulse it with a looping fade. The label text
 * is rewritten only when Level or IsMax has changed since the last write, as tracked by
 * needUpdate. Awake sets the level to 0 and hides the label without marking it changed.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using System.Collections;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class LevelInfoController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Text levelText;

        private int level;
        private bool visibility;
        private bool isMax;

        /// <summary>
        /// Set when Level or IsMax receives a different value and cleared once the text is written,
        /// so assigning the same value again does not rewrite the text.
        /// </summary>
        private bool needUpdate;

        public int Level
        {
            get{ return this.level; }
            set
            {
                if (this.level != value)
                {
                    this.needUpdate = true;
                }
                this.level = value;
                this.UpdateView();
            }
        }

        public bool Visibility
        {
            get{ return this.visibility; }
            set
            {
                this.visibility = value;
                this.levelText.enabled = this.visibility;
                if (value)
                {
                    this.UpdateView();
                }
            }
        }

        public bool IsMax
        {
            get{ return this.isMax; }
            set
            {
                if (this.isMax != value)
                {
                    this.needUpdate = true;
                }
                this.isMax = value;
                this.UpdateView();
            }
        }

        private void Awake()
        {
            this.level = 0;
            this.Visibility = false;
        }

        public void StartSwitchFadeAnimation()
        {
            // Drops the alpha to 0 at once so the loop starts from invisible; the third argument
            // makes the fade ignore time scale.
            this.levelText.CrossFadeAlpha(0.0f, 0.0f, true);
            this.StartCoroutine(this.FadeAnimation());
        }

        public void StopSwitchFadeAnimation()
        {
            // Stops every coroutine on this component, not only the fade, then restores full alpha
            // instantly.
            this.StopAllCoroutines();
            this.levelText.CrossFadeAlpha(1.0f, 0.0f, true);
        }

        private IEnumerator FadeAnimation()
        {
            while (true)
            {
                // Each half fades over 1 second and then waits 1.3 seconds, so a full in-and-out
                // cycle takes 2.6 seconds.
                this.levelText.CrossFadeAlpha(1.0f, 1.0f, true);
                yield return new WaitForSeconds(1.3f);
                this.levelText.CrossFadeAlpha(0.0f, 1.0f, true);
                yield return new WaitForSeconds(1.3f);
            }
        }

        private void UpdateView()
        {
            if (!this.needUpdate)
            {
                return;
            }

            // IsMax overrides the number: level 5 reads "Lv. 5", but it reads "Lv.MAX" once IsMax
            // is true.
            if (this.isMax)
            {
                levelText.text = string.Format("Lv.{0}", "MAX");
            }
            else
            {
                levelText.text = string.Format("Lv. {0}", this.level);
            }

            this.needUpdate = false;
        }

        private void ResetView()
        {
            this.levelText.text = string.Format("Lv. --");
        }
    }
}
