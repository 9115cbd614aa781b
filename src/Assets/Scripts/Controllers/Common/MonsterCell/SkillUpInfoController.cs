/*
 * Shows a skill-up hint: "スキル↑？" for a chance of skill-up and "スキル↑" for a certain one, blinking
 * through a fade loop, or hides the text for None. Show restarts the loop each time, and Hide
 * stops it.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Format = Selririx.Moefan.Utils.Extensions.StringExtensions;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class SkillUpInfoController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Text skillUpText;

        public enum SkillUpType
        {
            None,
            Probability,
            Fixing
        }

        public void UpdateView(SkillUpType skillUpType)
        {
            switch (skillUpType)
            {
                case SkillUpType.None:
                    skillUpText.text = System.String.Empty;
                    Hide();
                    break;
                case SkillUpType.Probability:
                    skillUpText.text = "スキル↑？";
                    Show();
                    break;
                case SkillUpType.Fixing:
                    skillUpText.text = "スキル↑";
                    Show();
                    break;
                default:
                    // Reached only for values outside the three defined members, such as a cast
                    // integer.
                    throw new InvalidOperationException();
            }
        }

        private void Show()
        {
            skillUpText.enabled = true;
            // Stopping before starting keeps a single fade loop running after repeated calls.
            StopFadeAnimation();
            StartFadeAnimation();
        }

        private void Hide()
        {
            skillUpText.enabled = false;
            StopFadeAnimation();
        }

        private void StartFadeAnimation()
        {
            // Starts fully transparent so the loop begins by fading in.
            skillUpText.CrossFadeAlpha(0.0f, 0.0f, true);
            StartCoroutine(FadeAnimation());
        }

        private void StopFadeAnimation()
        {
            StopAllCoroutines();
            // Leaves the text fully opaque after stopping.
            skillUpText.CrossFadeAlpha(1.0f, 0.0f, true);
        }

        /// <summary>
        /// Fades in over 1 second, waits 1.3 seconds, fades out over 1 second and waits again, a
        /// 2.6-second cycle that runs until StopAllCoroutines.
        /// </summary>
        IEnumerator FadeAnimation()
        {
            while (true)
            {
                skillUpText.CrossFadeAlpha(1.0f, 1.0f, true);
                yield return new WaitForSeconds(1.3f);
                skillUpText.CrossFadeAlpha(0.0f, 1.0f, true);
                yield return new WaitForSeconds(1.3f);
            }
        }
    }
}
