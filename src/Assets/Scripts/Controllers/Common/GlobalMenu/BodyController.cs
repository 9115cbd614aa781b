/*
 * Controls the global menu's right-hand panel, which holds the present badge and a swipeable
 * banner strip. Awake finds the Right child, hides it and records its hidden position. SetDisplay
 * shows or hides the panel instantly, while Toggle plays the In or Out tweens on its tween
 * players. InitializeBanner builds the banner strip once, and whenever the swiper changes page the
 * shown banner's tap action is copied into onTapBanner. Swiping is disabled while the panel is
 * hidden or animating.
 */
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Swipe;
using Selririx.Moefan.Views.Tween.Animation.Impl;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class BodyController : SelririxMonoBehaviour
    {
        public GameObject BadgeObject;
        public Text presentCountText;
        public GameObject bannersPrefab;
        public GameObject bannerPrefab;
        public Canvas parentCanvas;

        private BasicTweenPlayer[] players;

        private GameObject right;
        private GameObject bannersGameObject;

        private bool display = true;
        private Vector3 showPosition = Vector3.zero;
        private Vector3 hidePositionRight;
        private Vector3 hidePositionLeft;

        private Action onTapBanner;
        private bool bannerInitialize = false;

        void Awake()
        {
            right = gameObject.transform.FindChild("Right").gameObject;
            right.SetActive(false);

            // The hidden position is the target of Right's Out move tween, or zero when it has
            // none.
            hidePositionRight = GetHidePosition(right);
        }

        void Start()
        {

        }

        void Update()
        {

        }

        public void InitializeBanner(List<Banner> banners)
        {
            // Repeated calls are ignored until DestroyBanner resets the flag.
            if (!bannerInitialize)
            {
                bannersGameObject = Instantiate(bannersPrefab);
                right.AppendChild(bannersGameObject);

                var swiper = bannersGameObject.GetComponent<Swiper>();
                swiper.canvas = parentCanvas;

                var bannerSelectController = bannersGameObject.GetComponent<BannerSelectController>();
                // Taps are routed through BannerSelectController so that swipe gestures do not
                // trigger a banner.
                bannerSelectController.onSelect.AddListener(OnTapBanner);

                foreach (var banner in banners)
                {
                    var bannerObject = Instantiate(bannerPrefab);
                    var bannerController = bannerObject.GetComponent<BannerController>();
                    var swiperCell = bannerObject.GetComponent<SwiperCell>();
                    swiper.gameObject.transform.AppendChild(bannerObject.transform);
                    swiper.AddChild(swiperCell);
                    bannerController.SetBanner(banner);
                }
                // onTapBanner is only assigned here, so a tap before the swiper reports a change
                // does nothing.
                swiper.OnChange = (SwiperCell before, SwiperCell after) =>
                {
                    var bannerController = after.GetComponent<BannerController>();
                    onTapBanner = bannerController.OnTap;
                };

                bannerInitialize = true;
            }
        }
        public void DestroyBanner()
        {
            if (bannerInitialize)
            {
                // Destroying the strip and clearing the flag lets InitializeBanner build a new
                // one.
                if (bannersGameObject != null)
                    Destroy(bannersGameObject);
                bannersGameObject = null;

                bannerInitialize = false;
            }
        }

        public void SetPresentCount(long count)
        {
            if (count > 0L)
            {
                BadgeObject.SetActive(true);
                // The badge text comes from GlobalSetting.DisplayablePresentCount, and a zero or
                // negative count hides the badge.
                presentCountText.text = string.Format("{0}", GlobalSetting.DisplayablePresentCount(count));
            }
            else
            {
                presentCountText.text = String.Empty;
                BadgeObject.SetActive(false);
            }
        }

        public void Toggle()
        {
            // XOR with true flips display at the end, so the new state is recorded at once while
            // the tweens are still running.
            var toggle = true;
            // Swiping is switched off in both directions. Only the In tween's completion turns it
            // back on, and that callback runs once per player.
            if (bannerInitialize)
            {
                var swiper = bannersGameObject.GetComponent<Swiper>();
                swiper.ControlEnabled = false;
            }
            if (display)
            {
                foreach (var player in players)
                {
                    player.Play("Out");
                }
            }
            else
            {

                foreach (var player in players)
                {
                    player.Play("In", () => {
                        if (bannerInitialize)
                        {
                            var swiper = bannersGameObject.GetComponent<Swiper>();
                            swiper.ControlEnabled = true;
                        }
                    });
                }
            }
            display ^= toggle;
        }

        public void SetDisplay(bool display)
        {
            this.display = display;

            if (display)
            {
                if (bannerInitialize)
                {
                    var swiper = bannersGameObject.GetComponent<Swiper>();
                    swiper.ControlEnabled = true;
                }

                right.transform.localPosition = showPosition;
                if (!right.activeSelf)
                {
                    right.SetActive(true);
                    // players is collected only the first time Right becomes active, so Toggle
                    // relies on SetDisplay(true) having been called before.
                    players = GetComponentsInChildren<BasicTweenPlayer>();
                }
            }
            else
            {
                if (bannerInitialize)
                {
                    var swiper = bannersGameObject.GetComponent<Swiper>();
                    swiper.ControlEnabled = false;
                }
                // Hiding moves Right to the Out position without deactivating it, so a later
                // Toggle can play In from there.
                right.transform.localPosition = hidePositionRight;
            }
        }

        private Vector3 GetHidePosition(GameObject gameObject)
        {
            var tweens = gameObject.GetComponents<VectorMoveToTween>();
            foreach (var tween in tweens)
            {
                if (tween.group == "Out")
                {
                    return tween.position;
                }
            }
            return Vector3.zero;
        }

        public void OnTapOption() { }
        public void OnTapBanner()
        {
            if(onTapBanner != null)
                onTapBanner();
        }
    }
}
