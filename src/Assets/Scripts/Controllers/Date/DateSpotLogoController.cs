/*
 * Animates a date spot title: Initialize sets the area and spot names, hides both texts by zeroing
 * their alpha and collapses the underline to zero width, and Render fades all three in and then
 * out, calling back when the fade-out finishes. The initialized and visibility flags guard each
 * fade, so a fade that does not match the current state returns without calling its callback.
 */
using Selririx.Framework;
using Selririx.Moefan.Views.Tween.Player.Impl;
using System;
using System.Collections;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Date
{
    public class DateSpotLogoController : SelririxMonoBehaviour
    {
        public BasicTweenPlayer areaNameTweenPlayer;
        public BasicTweenPlayer underlineTweenPlayer;
        public BasicTweenPlayer dateSpotNameTweenPlayer;

        public Text areaNameText;
        public Text dateSpotNameText;
        public Image underlineImage;

        bool initialized;
        bool visibility;

        void Awake()
        {
        }

        public void Initialize(string areaName, string dateSpotName)
        {
            areaNameText.text = areaName;
            // The spot name is wrapped in fixed wave-dash characters, so "Park" becomes "～Park～".
            dateSpotNameText.text = string.Format("～{0}～", dateSpotName);

            areaNameText.color = ToAlphaZero(areaNameText.color);
            dateSpotNameText.color = ToAlphaZero(dateSpotNameText.color);
            // An x scale of 0 keeps the underline invisible until its FadeIn tween runs.
            underlineImage.transform.localScale = new Vector3(0, 1, 1);

            visibility = false;
            initialized = true;
        }

        Color ToAlphaZero(Color color)
        {
            Color zeroed = color;
            zeroed.a = 0;
            return zeroed;
        }

        public void Render(Action callback)
        {
            StartCoroutine(RenderCoroutine(callback));
        }

        /// <summary>
        /// Initialize must be called first, because only FadeIn's callback ends this wait loop.
        /// </summary>
        IEnumerator RenderCoroutine(Action callback)
        {
            bool wait = true;

            FadeIn(delegate () { wait = false; });

            while (wait)
            {
                yield return new WaitForEndOfFrame();
            }

            FadeOut(callback);
        }

        void FadeIn(System.Action callback)
        {
            if (!initialized || visibility)
            {
                return;
            }

            areaNameTweenPlayer.Play("FadeIn");
            underlineTweenPlayer.Play("FadeIn");
            // Only the spot name tween's completion sets visibility and calls back, and the other
            // two tweens are not waited on.
            dateSpotNameTweenPlayer.Play("FadeIn", delegate ()
             {
                 visibility = true;
                 callback();
             });
        }

        void FadeOut(System.Action callback)
        {
            if (!initialized || !visibility)
            {
                return;
            }

            areaNameTweenPlayer.Play("FadeOut");
            underlineTweenPlayer.Play("FadeOut");
            dateSpotNameTweenPlayer.Play("FadeOut", delegate ()
            {
                visibility = false;
                callback();
            });
        }

    }
}
