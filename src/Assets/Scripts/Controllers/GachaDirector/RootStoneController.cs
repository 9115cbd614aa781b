/*
 * Animates the stone at the center of the gacha draw. Awake caches the SpriteRenderer and
 * BasicTweenPlayer, and Initialize records the draw method and monster count and picks sprites and
 * materials. RenderIdling adds a halo effect and starts an endless up-down tween loop. RenderBreak
 * speeds up and stops the halo, stops the loop, scales the stone down and, after a flash, takes
 * the single or the multiple break path. The single path invokes the callback after fading out,
 * and the multiple path hands it to RenderBreakAllCoroutine. The GachaPoint method uses the free
 * sprite and effect prefabs.
 */
using System;
using System.Collections.Generic;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;

namespace Selririx.Moefan.Controllers.GachaDirector
{
    public partial class RootStoneController : Framework.SelririxMonoBehaviour
    {
        public Sprite sprite;
        public Sprite freeSprite;
        public GameObject haloEffectPrefab;
        public GameObject freeHaloEffectPrefab;
        public GameObject middleFlashEffectPrefab;
        public GameObject smallFlashEffectPrefab;
        public GameObject starsEffectPrefab;
        public GameObject freeStarsEffectPrefab;
        public Material stoneMaterial;

        /// <summary>
        /// Extra stones that Initialize hides and gives the non-free sprite, whatever the method.
        /// </summary>
        public List<GameObject> childStones;

        private SpriteRenderer spriteRenderer;
        private BasicTweenPlayer tweenPlayer;

        private GameObject haloEffectObj;

        private GachaTradePatternType.Method method;
        /// <summary>
        /// Number of monsters drawn. A count of 1 selects RenderBreakSingle; any other value,
        /// including 0, selects RenderBreakMultiple.
        /// </summary>
        private int count;

        // ===============================================
        // Initialize

        void Awake()
        {
            spriteRenderer = GetComponent<SpriteRenderer>();
            tweenPlayer = GetComponent<BasicTweenPlayer>();
        }

        public void Initialize(GachaTradePatternType.Method method, int count)
        {
            this.method = method;
            this.count = count;

            Sprite selectedSprite = SelectSprite();

            spriteRenderer.sprite = selectedSprite;
            // Gives each renderer its own copy of stoneMaterial, so changing one renderer's
            // material leaves the shared asset and the other stones untouched.
            spriteRenderer.material = new Material(stoneMaterial);

            foreach (GameObject go in childStones)
            {
                SpriteRenderer renderer = go.GetComponent<SpriteRenderer>();
                renderer.sprite = sprite;
                renderer.material = new Material(stoneMaterial);
                renderer.enabled = false;
            }
        }

        private Sprite SelectSprite()
        {
            if (method == GachaTradePatternType.Method.GachaPoint)
            {
                return freeSprite;
            }
            return sprite;
        }

        // ===============================================
        // RenderIdling

        public void RenderIdling()
        {
            // RenderIdling must run before RenderBreak, which reads haloEffectObj.
            if (method == GachaTradePatternType.Method.GachaPoint)
            {
                haloEffectObj = Instantiate(freeHaloEffectPrefab);
            }
            else
            {
                haloEffectObj = Instantiate(haloEffectPrefab);
            }
            gameObject.AppendChild(haloEffectObj);
            MoveUpDown();
        }

        // ===============================================
        // RenderBreak

        public void RenderBreak(Action callback)
        {
            RenderBreakCoroutine(callback);
        }

        private void RenderBreakCoroutine(Action callback)
        {
            ParticleSystem psMain = haloEffectObj.GetComponent<ParticleSystem>();
            psMain.playbackSpeed = 20.0f;
            ParticleSystem[] psList = haloEffectObj.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in psList)
            {
                p.playbackSpeed = 20.0f;
            }
            // Stop halts new emission, and the raised speed makes the halo particles already
            // emitted finish quickly.
            psMain.Stop();

            // Halts the running MoveUp or MoveDown tween before ScaleDown is played.
            tweenPlayer.StopCurrent();
            tweenPlayer.Play("ScaleDown", () =>
            {
                GameObject _ = Instantiate(middleFlashEffectPrefab);
                gameObject.AppendChild(_);

                if (count == 1)
                {
                    RenderBreakSingle(callback);
                }
                else
                {
                    RenderBreakMultiple(callback);
                }
            });
        }

        private void RenderBreakSingle(Action callback)
        {
            tweenPlayer.Play("FadeOut", () =>
            {
                AudioManager.PlayForSE(SEKey.GachaSE1);
                if (method == GachaTradePatternType.Method.GachaPoint)
                {
                    GameObject starsEffectObj = Instantiate(freeStarsEffectPrefab);
                    gameObject.AppendChild(starsEffectObj);
                }
                else
                {
                    GameObject starsEffectObj = Instantiate(starsEffectPrefab);
                    gameObject.AppendChild(starsEffectObj);
                }
                callback();
            });
        }

        private void RenderBreakMultiple(Action callback)
        {
            // This fade-out has no callback. RenderBreakAllCoroutine, started at the same time, is
            // given the caller's callback instead.
            tweenPlayer.Play("FadeOut", null);
            StartCoroutine(RenderBreakAllCoroutine(callback));
        }

        // ===============================================
        // MoveUpDown

        private void MoveUpDown()
        {
            // Each tween's completion plays the next: MoveUp, then MoveDown, then MoveUp again.
            // The bobbing has no exit of its own.
            tweenPlayer.Play("MoveUp", () =>
            {
                tweenPlayer.Play("MoveDown", () =>
                {
                    MoveUpDown();
                });
            });
        }
    }
}
