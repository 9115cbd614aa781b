/*
 * Drives the gacha draw animation inside one scene. Initialize stores the draw result, tints the
 * background and sets up the root stone. Render then shows idling star dust and a tap prompt, and
 * waits on nextButton. The first tap in WaitTapStart speeds up the star dust and breaks the stone;
 * once RenderBreak calls back, the magic-circle sequence plays. That sequence ends in a global
 * fade-out that destroys its effects and invokes the onFinish given to Render. Draws whose method
 * is GachaPoint use the free background color and star dust prefab.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.GachaDirector
{
    public class GachaDirectionController : SelririxMonoBehaviour
    {
        public GameObject studio2;
        public Image backgroundImage;
        public Color backgroundColor;
        public Color freeBackgroundColor;
        public GameObject starDustEffectPrefab;
        public GameObject freeStarDustEffectPrefab;
        public GameObject tapTextEffectPrefab;
        public Vector3 tapTextPosition;
        public GameObject magicCirclePrefab;
        public GameObject spellCirclesPrefab;
        public GameObject glintEffectPrefab;
        public GameObject enargyInEffectPrefab;
        public RootStoneController rootStoneController;
        public Button nextButton;

        /// <summary>
        /// Progress of the animation, which Next checks. An unset step field holds Awake because it
        /// is the first member. Initialize sets Initialized, RenderIdling sets WaitTapStart and
        /// RenderDrawGacha sets Started.
        /// </summary>
        private enum Step
        {
            Awake,
            Initialized,
            WaitTapStart,
            Started,
            Finish,
        }

        private Step step;
        private GameObject tapTextObj;
        /// <summary>
        /// Kept so StartAnimation can speed up its particles and the final fade-out can destroy it.
        /// </summary>
        private GameObject starDustEffectObj;

        private GachaDrawResult result;
        private Action onFinish;

        // ===============================================
        // Initialize

        public void Initialize(GachaDrawResult result)
        {
            this.result = result;
            InitializeBackground();
            // The stone's break path depends on the draw method and on how many monsters were
            // drawn.
            rootStoneController.Initialize(result.DrawTradePatternMethod, result.gotUserMonsters.Count);
            step = Step.Initialized;
        }

        public void InitializeBackground()
        {
            if (result.DrawTradePatternMethod == GachaTradePatternType.Method.GachaPoint)
            {
                backgroundImage.color = freeBackgroundColor;
            }
            else
            {
                backgroundImage.color = backgroundColor;
            }
        }

        // ===============================================
        // Render

        public void Render(Action onFinish)
        {
            this.onFinish = onFinish;
            // Initialize must have run before this, since the idling coroutine reads result to
            // choose the star dust.
            StartCoroutine(RenderIdling());
        }

        private IEnumerator RenderIdling()
        {
            CreateStarDust();
            rootStoneController.RenderIdling();
            // The tap prompt and the button listener appear 0.3 s after the star dust, so taps
            // before then reach no listener here.
            yield return new WaitForSeconds(0.3f);

            tapTextObj = Instantiate(tapTextEffectPrefab);
            TextFx.TextFxNative textFX = tapTextObj.GetComponent<TextFx.TextFxNative>();
            textFX.SetFont(Moefan.Views.UI.DownloadableTextInjector.LoadDefaultFont());
            tapTextObj.transform.localPosition = tapTextPosition;
            studio2.AppendChild(tapTextObj);

            // Next ignores taps outside WaitTapStart and Finish, so later taps on this listener do
            // nothing while the draw plays.
            nextButton.onClick.AddListener(() => { Next(); });

            step = Step.WaitTapStart;
        }

        private void CreateStarDust()
        {
            if (result.DrawTradePatternMethod == GachaTradePatternType.Method.GachaPoint)
            {
                starDustEffectObj = Instantiate(freeStarDustEffectPrefab);
            }
            else
            {
                starDustEffectObj = Instantiate(starDustEffectPrefab);
            }
            studio2.AppendChild(starDustEffectObj);
        }

        private IEnumerator RenderDrawGacha()
        {
            step = Step.Started;
            // The magic circle starts only when the stone finishes breaking, not after this
            // coroutine's 0.1 s wait.
            rootStoneController.RenderBreak(() => { StartCoroutine(RenderMagicCircle()); });
            yield return new WaitForSeconds(0.1f);
        }

        private IEnumerator RenderMagicCircle()
        {
            GameObject magicCircleObj = Instantiate(magicCirclePrefab);
            studio2.AppendChild(magicCircleObj);
            yield return new WaitForSeconds(0.5f);

            GameObject spellCirclesObj = Instantiate(spellCirclesPrefab);
            studio2.AppendChild(spellCirclesObj);
            yield return new WaitForSeconds(1.0f);

            AudioManager.PlayForSE(SEKey.GachaSE2);
            GameObject glintEffectObj = Instantiate(glintEffectPrefab);
            studio2.AppendChild(glintEffectObj);
            GameObject energyEffectObj = Instantiate(enargyInEffectPrefab);
            studio2.AppendChild(energyEffectObj);
            yield return new WaitForSeconds(1.5f);

            // Cleanup and Finish run inside the fade-out callback, so the effects disappear while
            // the screen is covered.
            GlobalMenuManager.Instance.FadeOut(0.3f, () =>
            {
                Destroy(spellCirclesObj);
                Destroy(glintEffectObj);
                Destroy(energyEffectObj);
                Destroy(starDustEffectObj);
                Finish();
            });
        }

        // ===============================================
        // Event

        private void Next()
        {
            // Maps a tap to the current step. Only WaitTapStart starts the animation and only
            // Finish calls Finish; every other step ignores the tap, so repeated taps cannot start
            // the sequence twice.
            switch (step)
            {
                case Step.Awake:
                    break;
                case Step.Initialized:
                    break;
                case Step.WaitTapStart:
                    StartAnimation();
                    break;
                case Step.Started:
                    break;
                case Step.Finish:
                    Finish();
                    break;
            }
        }

        // ===============================================
        // Animation

        private void StartAnimation()
        {
            // Removes the tap prompt and makes the star dust's particle systems, including those
            // in children, play faster while the stone breaks.
            Destroy(tapTextObj);
            ParticleSystem psMain = starDustEffectObj.GetComponent<ParticleSystem>();
            psMain.playbackSpeed = 3.0f;
            ParticleSystem[] psList = starDustEffectObj.GetComponentsInChildren<ParticleSystem>();
            foreach (ParticleSystem p in psList)
            {
                p.playbackSpeed = 2.0f;
            }
            StartCoroutine(RenderDrawGacha());
        }

        private void Finish()
        {
            onFinish();
        }
    }

}
