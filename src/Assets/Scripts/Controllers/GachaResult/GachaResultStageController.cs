/*
 * Runs the gacha result scene. Start takes the draw result stored by the direction stage, or
 * returns to the gacha scene when there is none. It then fades in over 1 s, fades in the cards,
 * pauses 0.8 s and opens every card. Only after that does it set Finish and enable nextButton. A
 * tap in Finish either hands off to the tutorial controller or fades to black and loads the gacha
 * scene.
 */
using System;
using System.Collections;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Tutorial.Gacha1Result;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.GachaResult
{
    public class GachaResultStageController : SelririxMonoBehaviour
    {
        public GachaResultMonstersController monstersController;
        public Button nextButton;
        public TutorialGachaResultController tutorialGachaResultController;

        private enum Step
        {
            Awake,
            Initialized,
            Finish,
        }

        private Step step;

        private void Awake()
        {
            step = Step.Awake;
        }

        private void Start()
        {
            // PopLoad reads the same key that the direction stage read with Load.
            Option<GachaDrawResult> opt = MemoryStorageManager.Instance.PopLoad<GachaDrawResult>("GachaDirector.GachaDrawResult");
            if (!opt.IsDefined())
            {
                SceneManager.Instance.Load(SceneNames.Gacha);
                return;
            }

            Initialize(opt.GetOrException());
            GlobalMenuManager.Instance.FadeIn(1.0f, () =>
            {
                MonstersFadeIn(() =>
                {
                    monstersController.Open(() =>
                    {
                        // Reached only after every card, including any first-time sequences, has
                        // finished opening.
                        step = Step.Finish;
                        nextButton.interactable = true;
                    });
                });
            });
        }

        // ===============================================
        // Initialize

        private void Initialize(GachaDrawResult result)
        {
            monstersController.Initialize(result);
            step = Step.Initialized;
            // The button stays disabled until every card has opened, and its listener ignores
            // steps other than Finish.
            nextButton.interactable = false;
            nextButton.onClick.AddListener(() => { Next(); });
        }

        // ===============================================
        // Animation

        private void MonstersFadeIn(Action callback)
        {
            StartCoroutine(MonstersFadeInCoroutine(callback));
        }

        private IEnumerator MonstersFadeInCoroutine(Action callback)
        {
            bool wait = true;
            monstersController.FadeIn(() =>
            {
                wait = false;
            });

            // Polls each frame until the cards' FadeIn callback clears the flag, then waits 0.8 s
            // before the cards are opened.
            while (wait)
            {
                yield return new WaitForEndOfFrame();
            }
            yield return new WaitForSeconds(0.8f);
            callback();
        }

        // ===============================================
        // Event

        private void Next()
        {
            switch (step)
            {
                case Step.Awake:
                    break;
                case Step.Initialized:
                    break;
                case Step.Finish:
                    // チュートリアル中ならば次のステートに遷移
                    if (tutorialGachaResultController.IsTutorial())
                    {
                        tutorialGachaResultController.StartExplainTutorial();
                    }
                    else
                    {
                        // Outside the tutorial the screen fades to black over 0.5 s before the
                        // gacha scene loads.
                        GlobalMenuManager.Instance.FadeOut(0.5f, Color.black, () =>
                        {
                            SceneManager.Instance.Load(SceneNames.Gacha);
                        });
                    }
                    break;
            }
        }
    }

}
