/*
 * Controls one story character slot. It loads emote data into an EmotePlayer on the same
 * GameObject and sets its timeline label. It shows, hides, dims or fades the slot through the
 * renderer's _TintColor and a BasicTweenPlayer. The configuration read in Awake supplies the bust
 * scale, so SetCharacter depends on Awake having run.
 */
using System;
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Views.Tween.Player.Impl;

namespace Selririx.Moefan.Controllers.Common.Story
{
    public class StoryCharacterController : SelririxMonoBehaviour
    {
        private BasicTweenPlayer animationPlayer;

        private EmotePlayer emotePlayer;
        
        private Configuration configuration;

        // Use this for initialization
        private void Awake()
        {
            animationPlayer = GetComponent<BasicTweenPlayer>();
            emotePlayer = GetComponent<EmotePlayer>();

            ConfigurationDao configurationDao = new ConfigurationDao();
            configuration = configurationDao.LoadOrException();
        }

        public void SetCharacter(byte[] emoteData)
        {
            emotePlayer.LoadData(emoteData);
            emotePlayer.bustScale = configuration.EmoteBustActionScale;
        }

        public void SetDisplay(bool display)
        {
            float a = 0.5f;
            if (!display)
            {
                a = 0f;
            }

            Color color = new Color(0.5f, 0.5f, 0.5f, a);
            // Alpha 0.5 shows the character at normal tint and alpha 0 hides it. Focus writes the
            // same color property, so whichever of the two runs last decides visibility.
            renderer.material.SetColor("_TintColor", color);
        }

        public void FadeIn(Action callback = null)
        {
            animationPlayer.Play("FadeIn", callback);
        }

        public void Focus(bool focus)
        {
            // An unfocused character drops to 0.25 grey at z 0, and a focused one keeps 0.5 grey
            // at z -1. Alpha stays 0.5 in both cases, so focusing also makes a hidden slot visible
            // again.
            Color tintColor = new Color(0.5f, 0.5f, 0.5f, 0.5f);
            float sortOrder = -1f;
            if (!focus)
            {
                tintColor = new Color(0.25f, 0.25f, 0.25f, 0.5f);
                sortOrder = 0f;
            }
            renderer.material.SetColor("_TintColor", tintColor);
            transform.localPosition = new Vector3(transform.localPosition.x, transform.localPosition.y, sortOrder);
        }

        public void PlayEmotion(string label)
        {
            emotePlayer.mainTimelineLabel = label;
        }
    }
}
