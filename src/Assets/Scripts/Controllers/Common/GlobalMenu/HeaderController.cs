/*
 * Keeps the global header's player stats on screen and slides the header in and out. Awake caches
 * the tween player and reads the hidden position from the "Out" move tween. Start then launches a
 * coroutine that refreshes every second from UserDataManager's current user, but only while the
 * display flag is set. Toggle plays the "In" or "Out" tween and flips that flag. SetDisplay sets
 * the flag directly, refreshing at once and snapping the position without animation; it takes the
 * same lock as the coroutine.
 */
using System.Collections;
using Selririx.Moefan.Controllers.Date;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;
using System;
using Selririx.Moefan.Views.Tween.Animation.Impl;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class HeaderController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Text level;
        public Slider expSlider;
        public Slider questPointSlider;
        public Text questPoint;
        public Text questPointRecoverTime;
        public DatePointHeartsController datePointHeartsController;
        public Text datePointRecoverTime;
        public Text stone;

        /// <summary>
        /// True while the header is meant to be visible; the periodic refresh is skipped while it
        /// is false.
        /// </summary>
        private bool display = true;
        /// <summary>
        /// Set in Awake from the "Out" group's move tween, so SetDisplay(false) lands where the Out
        /// animation ends.
        /// </summary>
        private Vector3 hidePosition ;
        private Vector3 showPosition = new Vector3(0, 0, 0);
        private BasicTweenPlayer player;
        private object lockObject = new object();

        void Awake()
        {
            this.player = this.GetComponent<BasicTweenPlayer>();
            this.hidePosition = this.GetHidePosition(this.gameObject);
        }

        void Start()
        {
            // The loop never exits on its own; Unity stops it when this object is deactivated or
            // destroyed, and Start does not run again to restart it.
            this.StartCoroutine(this.UpdateDisplayCoroutine());
        }

        void Update()
        {
        }

        IEnumerator UpdateDisplayCoroutine()
        {
            while (true)
            {
                lock (this.lockObject)
                {
                    if (this.display)
                    {
                        this.UpdateDisplay();
                    }
                }
                // The first refresh happens immediately and later ones follow at one-second
                // intervals, which also advances the countdown texts.
                yield return new WaitForSeconds(1f);
            }
        }

        void UpdateDisplay()
        {
            User user = UserDataManager.Instance.CurrentUser;

            this.level.text = string.Format("{0:D}", user.currentLevel.level);
            this.expSlider.maxValue = 1f;
            this.expSlider.minValue = 0f;
            this.expSlider.value = 1f;
            // Fraction of the way from the current level's exp threshold to the next level's; the
            // double cast avoids integer division. With thresholds 100 and 200 and 150 exp, the
            // bar reads (150-100)/(200-100) = 0.5. The preset value of 1 stands unless Each runs
            // the lambda for a next level.
            user.NextLevel.Each(l => this.expSlider.value = (float)((double)(user.exp - user.currentLevel.exp) / (l.exp - user.currentLevel.exp)));
            this.questPointSlider.maxValue = user.currentLevel.maxQuestPoint;
            this.questPointSlider.minValue = 0f;
            this.questPointSlider.value = user.questPoint;
            // Each number is right-aligned in three characters, so 5 of 120 reads "  5/120".
            this.questPoint.text = string.Format("{0,3}/{1,3}", user.DisplayableStaminaMax, user.currentLevel.maxQuestPoint);
            var qp = UserDataManager.Instance.NextQuestPointRecoverySeconds;
            if (qp.IsDefined()) {
                this.questPointRecoverTime.enabled = true;
                // Only minutes and seconds are shown, so 3725 seconds reads "02:05" with the hour
                // dropped.
                var ts = TimeSpan.FromSeconds(qp.Get());
                this.questPointRecoverTime.text = string.Format("{0:D2}:{1:D2}", ts.Minutes, ts.Seconds);
            } else {
                this.questPointRecoverTime.enabled = false;
            }
            this.datePointHeartsController.SetDatePoints(user.datePoint);
            var dp = UserDataManager.Instance.NextDatePointRecoverySeconds;
            if (dp.IsDefined()) {
                this.datePointRecoverTime.enabled = true;
                var ts = TimeSpan.FromSeconds(dp.Get());
                // Hours are included here, so 3725 seconds reads "01:02:05"; whole days beyond 24
                // hours are not shown.
                this.datePointRecoverTime.text = string.Format("{0:D2}:{1:D2}:{2:D2}", ts.Hours, ts.Minutes, ts.Seconds);
            } else {
                this.datePointRecoverTime.enabled = false;
            }
            // Shows paid and free stones as one combined count.
            this.stone.text = string.Format("{0:D}", user.wallet.stone+user.wallet.freeStone);
        }

        public void Toggle()
        {
            bool f = true;

            if (this.display)
            {
                this.player.Play("Out");
            }
            else
            {
                this.player.Play("In");
            }

            // XOR with true flips the flag, after the animation has been chosen from the old
            // value.
            this.display ^= f;
        }

        public void SetActive(bool active)
        {
            this.gameObject.SetActive(active);
        }

        public void SetDisplay(bool display)
        {
            lock (this.lockObject)
            {
                this.display = display;
                if (display)
                {
                    // Refreshes before snapping into view so the values shown are current; setting
                    // the position directly skips the tween.
                    this.UpdateDisplay();
                    this.transform.localPosition = this.showPosition;
                }
                else
                {
                    this.transform.localPosition = this.hidePosition;
                }
            }
        }

        /// <summary>
        /// Returns the target position of the first VectorMoveToTween in the "Out" group, or the
        /// origin if the object has none.
        /// </summary>
        Vector3 GetHidePosition(GameObject gameObject)
        {
            var moves = gameObject.GetComponents<VectorMoveToTween>();
            foreach (var m in moves)
            {
                if (m.group == "Out")
                {
                    return m.position;
                }
            }
            return Vector3.zero;
        }
    }
}
