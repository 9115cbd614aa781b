/*
 * Shows a rarity image and number whose visibility is driven by alpha through CrossFadeAlpha,
 * while UpdateView toggles the enabled flags and rewrites the number. The Rarity setter redraws
 * only when visible and only after a change. StartSwitchFadeAnimation loops a fade in and out
 * until StopSwitchFadeAnimation stops it and restores full alpha.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Format = Selririx.Moefan.Utils.Extensions.StringExtensions;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class RarityInfoController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Image rarityImage;
        public Text rarityText;

        private int rarity;
        private bool visibility;

        private bool needUpdate = false;

        public int Rarity
        {
            get { return rarity; }
            set
            {
                if (rarity != value)
                {
                    // Because Awake sets rarity to 0, assigning 0 is not treated as a change and
                    // does not rewrite the text.
                    needUpdate = true;
                }
                rarity = value;
                // Unlike Visibility, this setter does not call Show, so alpha stays where it was.
                if (Visibility)
                {
                    UpdateView();
                }
            }
        }

        public bool Visibility
        {
            get { return visibility; }
            set
            {
                visibility = value;
                if (visibility)
                {
                    UpdateView();
                    Show();
                }
                else
                {
                    Hide();
                }
            }
        }

        void Awake()
        {
            rarity = 0;
            visibility = false;
            ResetView();
        }

        public void StartSwitchFadeAnimation()
        {
            // Snaps to full opacity at once so every loop starts from the same state.
            CrossFadeAlphaForAllImage(1.0f, 0.0f);
            StartCoroutine(FadeAnimation());
        }

        public void StopSwitchFadeAnimation()
        {
            // This stops every coroutine on this component, not only the fade loop.
            StopAllCoroutines();
            CrossFadeAlphaForAllImage(1.0f, 0.0f);
        }

        /// <summary>
        /// Each half fades over 1 second and then waits 1.3 seconds, so a full cycle takes 2.6
        /// seconds and repeats until stopped.
        /// </summary>
        IEnumerator FadeAnimation()
        {
            while (true)
            {
                CrossFadeAlphaForAllImage(0.0f, 1.0f);
                yield return new WaitForSeconds(1.3f);
                CrossFadeAlphaForAllImage(1.0f, 1.0f);
                yield return new WaitForSeconds(1.3f);
            }
        }

        private void CrossFadeAlphaForAllImage(float alpha, float seconds)
        {
            // The last argument makes the fade ignore Time.timeScale.
            rarityImage.CrossFadeAlpha(alpha, seconds, true);
            rarityText.CrossFadeAlpha(alpha, seconds, true);
        }

        void Hide()
        {
            // A zero duration changes alpha at once and leaves the enabled flags alone.
            CrossFadeAlphaForAllImage(0, 0);
        }

        void Show()
        {
            CrossFadeAlphaForAllImage(1, 0);
        }

        void UpdateView()
        {
            if (!needUpdate) return;
            ResetView();

            rarityImage.enabled = true;
            rarityText.enabled = true;
            rarityText.text = System.String.Format("{0}", rarity);
            
            needUpdate = false;
        }

        void ResetView()
        {
            rarityImage.enabled = false;
            rarityText.enabled = false;
        }
    }
}
