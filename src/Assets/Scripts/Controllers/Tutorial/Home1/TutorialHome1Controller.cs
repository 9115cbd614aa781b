/*
 * Plays the home screen's first tutorial talk with the player character hidden, then requires a
 * tap on the main quest control, marked by a bottom arrow. The status becomes Quest1 through the
 * overlay's close event, so it is written only when that overlay closes.
 */
using UnityEngine;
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

namespace Selririx.Moefan.Controllers.Tutorial.Home1
{
    public class TutorialHome1Controller : TutorialSimpleController
    {
        private HomeStageController homeStageController;

        /// <summary>
        /// チュートリアル本編クリア後にホームを初表示したときの表示演出
        /// </summary>
        public void StartTutorial(HomeStageController homeStageController)
        {
            // Only the stored controller's player object is used here, to hide it.
            this.homeStageController = homeStageController;

            //プレイヤー非表示
            this.homeStageController.emoteCharacterPanelController.player.gameObject.SetActive(false);

            // AddTo ties the subscription to this component, so the chain is disposed when it is
            // destroyed.
            Observable.FromCoroutine(() => StartTalk("Home1/tutorial_home1_01",false,null,null,true))
             .SelectMany(StartLimitedTap(container.MainQuestGameObject, container.MainQuestButton,
            (c)=>{
                c.ShowArrowPosition = ArrowPosition.Bottom;
                c.onClose += ()=>{
                    Selririx.Framework.ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.UpdateTutorialStatus(User.TutorialStatus.Quest1);
                };
            })).Subscribe().AddTo(this);
        }
    }
}
