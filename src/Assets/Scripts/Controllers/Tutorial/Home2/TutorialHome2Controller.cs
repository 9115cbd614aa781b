/*
 * Runs the second home tutorial as one ordered UniRx chain, disposed with this component, after
 * hiding the player character. It plays a talk, marks the option control with an overlay, plays a
 * second talk and removes the mark. A third talk follows, then a limited tap on the gacha control
 * whose close sets tutorial status Gacha1.
 */
using System.Collections;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Story;
using Selririx.Moefan.Controllers.Home;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils.Extensions;
using UniRx;
using BaseFramework.Common.Log;
using System.Linq;
using JsonFx.Json;

namespace Selririx.Moefan.Controllers.Tutorial.Home2
{
    public class TutorialHome2Controller : TutorialSimpleController
    {
        private StoryPlayerController storyPlayerController;
        private HomeStageController homeStageController;
        private LimitedTapOverlayController menuLimitedTapOverlayController;

        /// <summary>
        /// チュートリアル進行後にホームを初表示したときの表示演出
        /// </summary>
        public void StartTutorial(HomeStageController homeStageController)
        {
            this.homeStageController = homeStageController;

            //プレイヤー非表示
            this.homeStageController.emoteCharacterPanelController.player.gameObject.SetActive(false);

            Observable.FromCoroutine(() => StartTalk("Home2/tutorial_home2_01",true,null,null,true))
            .SelectMany(StartOverlay(container.OptionGameObject, container.OptionButton,
                 (c) =>
                 {
                     // One below storyPlayerCameraDepth; Unity renders a lower-depth camera first,
                     // so a camera at that depth draws over this overlay.
                     c.SetCameraDepth(this.storyPlayerCameraDepth - 1);
                     // Kept so StartUnmarkMenu can close it after the second talk.
                     this.menuLimitedTapOverlayController = c;
                     this.menuLimitedTapOverlayController.ShowArrowPosition = ArrowPosition.Top;
                 }))
            .SelectMany(StartTalk("Home2/tutorial_home2_02",true,null,null,true))
            .SelectMany(() => StartUnmarkMenu())
            .SelectMany(StartTalk("Home2/tutorial_home2_03",false,null,null,true))
            .SelectMany(StartLimitedTap(container.GachaGameObject, container.GachaButton,
                 (c) =>
                 {                  
                    c.ShowBlackBoard = false;
                    c.ShowArrowPosition = ArrowPosition.Top;
                    c.onClose += () =>
                    {
                        // Attached to the close event, so the status is written only when the
                        // gacha overlay closes, not when the chain completes.
                        Selririx.Framework.ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.Gacha1);
                    };
                 })).Subscribe().AddTo(this);
        }

        private IEnumerator StartUnmarkMenu()
        {
            //強調表示を非表示
            menuLimitedTapOverlayController.Close();
            yield return null;
        }
    }
}
