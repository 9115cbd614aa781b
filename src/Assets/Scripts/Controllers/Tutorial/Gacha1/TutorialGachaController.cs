/*
 * Runs two gacha-screen tutorial flows as UniRx chains of coroutines that execute in order and are
 * disposed with this component. In the explain flow, a talk's ShowMagicStone command reveals the
 * stone and opens an overlay on it. When the talk ends, the overlay closes, the stone hides, the
 * caller's callback runs and IsFinishExplainTutorial is set. The exec flow requires a tap on the
 * first gacha panel and then on the popup's positive button, and writes tutorial status Gacha1.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Gacha;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Models.Requests;
using Selririx.Moefan.Models.Responses;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Tutorial.Gacha1
{
    public class TutorialGachaController : TutorialSimpleController
    {
        public GameObject magicStoneObject;
        private LimitedTapOverlayController magicStoneOverlayController;

        private GameObject popupWindowButton1Object;
        public bool IsFinishExplainTutorial { get; private set; }
        private Action onFinishExplainTutorial;

        public bool IsTutorial()
        {
            // True only while the stored status is exactly Gacha1, the value ExecGachaTutorial
            // writes.
            if (Selririx.Framework.ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.tutorialStatus == User.TutorialStatus.Gacha1)
            {
                return true;
            }
            return false;
        }

        public void StartExplainTutorial(Action onFinish = null)
        {
            // Kept in a field because it is invoked at the end of the chain in
            // FinishExplainTutorial; null is allowed and skipped there.
            onFinishExplainTutorial = onFinish;
            var prefix = "Gacha1";
            InitExplainTutorial();
            Observable.FromCoroutine(
                () => StartTalk(
                    "{0}/Explain1".Formats(prefix),
                    true, (command) =>
                    {
                        switch (command.tag)
                        {
                            case "ShowMagicStone":
                                StartCoroutine(ShowMagicStone());
                                StartCoroutine(StartOverlay(
                                    () => magicStoneObject,
                                    (c) =>
                                    {
                                        // The controller is stored so HideMagicStone can close it
                                        // after the talk.
                                        c.SetCameraDepth(globalMenuCameraDepth);
                                        magicStoneOverlayController = c;
                                    }));
                                break;
                        }
                    }, null, true))
                .SelectMany(() => HideMagicStone())
                .SelectMany(() => FinishExplainTutorial())
                .Subscribe()
                .AddTo(this);
        }

        private void InitExplainTutorial()
        {
            IsFinishExplainTutorial = false;
            magicStoneObject.SetActive(false);
        }

        private IEnumerator ShowMagicStone()
        {
            magicStoneObject.SetActive(true);
            yield return null;
        }

        private IEnumerator HideMagicStone()
        {
            // Needs the talk to have emitted ShowMagicStone and the overlay callback to have
            // stored the controller; otherwise this field is null and the call throws.
            magicStoneOverlayController.Close();
            magicStoneObject.SetActive(false);
            yield return null;
        }

        private IEnumerator FinishExplainTutorial()
        {
            if (onFinishExplainTutorial != null)
            {
                onFinishExplainTutorial();
            }

            // Set after the callback returns, so code polling the flag sees true only once the
            // callback has finished.
            IsFinishExplainTutorial = true;
            yield return null;
        }

        /// <summary>
        /// チュートリアルで引くガシャを初表示した際のチュートリアル表示
        /// </summary>
        public void StartGachaExecTutorial(List<GachaPanelController> gachaPanelControllerList)
        {
            var gachaPanel = gachaPanelControllerList.FirstOption().Get();
            // popupWindowButton1Object is assigned only by SetPositiveButton in the middle of this
            // chain, so the later step gets it through lambdas instead of reading it when the
            // chain is built.
            Observable.FromCoroutine(() => Init())
                .SelectMany(StartLimitedTapLazily(() => gachaPanel.gameObject, () => gachaPanel.GetComponent<Button>(), null))
                .SelectMany(() => SetPositiveButton())
                .SelectMany(StartLimitedTapLazily(() => popupWindowButton1Object.gameObject, () => popupWindowButton1Object.GetComponent<Button>(),
                    (c) =>
                    {
                        c.ShowArrowPosition = ArrowPosition.Top;
                    }))
                .SelectMany(() => ExecGachaTutorial()).Subscribe().AddTo(this);

        }

        private IEnumerator SetPositiveButton()
        {
            popupWindowButton1Object = GameObject.FindGameObjectWithTag("PopupWindowButton1");
            // FindGameObjectWithTag returns null when no active object has the tag; the
            // half-second wait runs before the next tap step.
            yield return new WaitForSeconds(0.5f);
        }

        /// <summary>
        /// チュートリアルガシャを引く選択肢
        /// </summary>
        private IEnumerator ExecGachaTutorial()
        {
            //フラグを立てる
            Selririx.Framework.ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.Gacha1);
            yield return null;
        }

        /// <summary>
        /// ガシャ1：専用ガシャを引く
        /// </summary>
        public void FinishGachaTutorial()
        {
            // Moves the status on to Gacha1Result, after which IsTutorial returns false.
            Selririx.Framework.ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.Gacha1Result);
        }
    }
}
