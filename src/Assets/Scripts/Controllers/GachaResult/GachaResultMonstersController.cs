/*
 * Builds and sequences the cards for all monsters in one draw result. Initialize makes the
 * container background transparent and creates one GachaResultMonsterCellController per got
 * monster, pairing each with its MonsterParameter. FadeIn fades the background in and shows the
 * cards one by one, then calls back. Open opens the cards strictly in list order, waiting for each
 * to finish. For a first-time monster it runs the MonsterGetDirectionController sequence before
 * that card continues.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Moefan.Controllers.Common.MonsterGet;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.GachaResult
{
    public class GachaResultMonstersController : Framework.SelririxMonoBehaviour
    {
        public GameObject cellContainer;
        public GameObject gachaResultMonsterCellPrefab;
        public BasicTweenPlayer containerBackgroundTweenPlayer;
        public Image containerBackgroundImage;
        public GameObject monsterGetDirectorPrefab;

        private GachaDrawResult result;
        private List<GachaResultMonsterCellController> cellControllers;
        private MonsterParameterDao monsterParameterDao;

        // ===============================================
        // Initialize

        public void Initialize(GachaDrawResult result)
        {
            monsterParameterDao = new MonsterParameterDao();

            this.result = result;
            InitializeContainer();
            InitializeCells();
        }

        private void InitializeContainer()
        {
            // A duration of 0 makes the background transparent at once. FadeIn later raises it to
            // full alpha over 0.3 s.
            containerBackgroundImage.CrossFadeAlpha(0.0f, 0.0f, false);
        }

        private void InitializeCells()
        {
            cellControllers = new List<GachaResultMonsterCellController>();
            foreach (GotUserMonster gotUserMonster in result.gotUserMonsters)
            {
                GameObject cellObj = Instantiate(gachaResultMonsterCellPrefab);
                cellContainer.AppendChild(cellObj);

                GachaResultMonsterCellController cellController = cellObj.GetComponent<GachaResultMonsterCellController>();
                UserMonster userMonster = gotUserMonster.monster;

                // Every drawn monster is expected to have a parameter record, and the Option is
                // unwrapped with GetOrException.
                MonsterParameter monsterParameter = monsterParameterDao.FindBy(userMonster).GetOrException();
                WrappedUserMonster wrappedUserMonster = new WrappedUserMonster(userMonster, monsterParameter);

                cellController.Initialize(wrappedUserMonster, gotUserMonster.isFirst);

                cellControllers.Add(cellController);
            }
        }

        // ===============================================
        // FadeIn

        public void FadeIn(Action callback)
        {
            containerBackgroundImage.CrossFadeAlpha(1.0f, 0.3f, false);
            containerBackgroundTweenPlayer.Play("FadeIn", null);
            StartCoroutine(FadeInCoroutine(callback));
        }

        private IEnumerator FadeInCoroutine(Action callback)
        {
            // Cards fade in 0.05 s apart, so with 10 cards the callback comes about 0.5 s after
            // the first card starts.
            foreach (GachaResultMonsterCellController controller in cellControllers)
            {
                controller.FadeIn();
                yield return new WaitForSeconds(0.05f);
            }
            callback();
        }

        // ===============================================
        // Open

        public void Open(Action callback)
        {
            StartCoroutine(OpenCoroutine(callback));
        }

        private IEnumerator OpenCoroutine(Action callback)
        {
            // One flag shared with the onFinish lambda. It is reset before each card, so the loop
            // waits for that card alone.
            bool wait = true;
            foreach (GachaResultMonsterCellController controller in cellControllers)
            {
                wait = true;
                controller.Open(
                    () =>
                    {
                        // FirstGet runs while the loop is still waiting on this card, so
                        // controller is still the card being opened.
                        FirstGet(controller);
                    },
                    () =>
                    {
                        wait = false;
                    }
                );
                while (wait)
                {
                    yield return new WaitForEndOfFrame();
                }
            }
            callback();
        }

        private void FirstGet(GachaResultMonsterCellController cellController)
        {
            // The screen fades out before the monster get director is created. Its Render callback
            // destroys the director and lets the waiting card resume.
            GlobalMenuManager.Instance.FadeOut(0.3f, () =>
            {
                GameObject controllerObj = Instantiate(monsterGetDirectorPrefab);
                MonsterGetDirectionController controller = controllerObj.GetComponent<MonsterGetDirectionController>();

                controller.Initialize(cellController.UserMonster, true, false);
                controller.Render(() =>
                {
                    Destroy(controllerObj);
                    cellController.Continue();
                });
            });
        }
    }

}
