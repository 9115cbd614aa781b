/*
 * Displays one banner and decides what tapping it does. SetBanner loads the banner's sprite
 * through the download service and turns the banner's action and action value into an onTap
 * delegate, either a scene load or a web page. Nothing runs until a caller reads OnTap and invokes
 * it. Action kinds or names that this class does not handle make SetBanner throw, so bad banner
 * data fails when the banner is set up, not when it is tapped.
 */
using Selririx.Framework;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using System;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Common.GlobalMenu
{
    public class BannerController : SelririxMonoBehaviour
    {
        public Image image;

        private BannerDownloadService bannerDownloadService;
        private QuestDao questDao;
        private AreaDao areaDao;
        private Banner banner;
        private Action onTap;
        /// <summary>
        /// Read-only; the delegate stays null until SetBanner has run.
        /// </summary>
        public Action OnTap
        {
            get { return onTap; }
        }

        /// <summary>
        /// SetBanner needs the DAOs and the download service created here, so Awake must have run
        /// before it is called.
        /// </summary>
        void Awake()
        {
            BannerDao bannerDao = new BannerDao();
            bannerDownloadService = new BannerDownloadService(bannerDao);
            questDao = new QuestDao();
            areaDao = new AreaDao();
        }

        public void SetBanner(Banner banner)
        {
            this.banner = banner;
            // GetOrException makes this call throw when no sprite is available for that id and
            // hash.
            this.image.sprite = bannerDownloadService.LoadSprite(banner.id, banner.hash).GetOrException();
            SetOnTapExecute();
        }

        private void SetOnTapExecute()
        {
            // Only Scene and WebView actions are supported. Each reads the banner's action value,
            // which the lambdas capture for use at tap time.
            switch (banner.GetAction())
            {
                case Banner.Action.Scene:
                    var actionValueScene = banner.GetActionValue();
                    SetOnTapToScene(actionValueScene);
                    break;
                case Banner.Action.WebView:
                    var actionValueWeb = banner.GetActionValue();
                    SetOnTapToWebView(actionValueWeb);
                    break;
                default:
                    throw new InvalidOperationException();
            }

        }
        private void SetOnTapToScene(Banner.ActionValue actionValue)
        {
            switch (actionValue.GetName())
            {
                // 通常エリアに遷移
                case Banner.ActionValue.Name.MainArea:
                    // Clears the special-quest flag that the SpecialArea case below sets to true;
                    // both cases then load the same quest top scene.
                    onTap = () =>
                   {
                       MemoryStorageManager.Instance.Delete(QuestService.SpecialQuestTransition);
                       SceneManager.Instance.Load(SceneNames.QuestTop);
                   };
                    break;
                // スペシャルエリアに遷移
                case Banner.ActionValue.Name.SpecialArea:
                    onTap = () =>
                    {
                        MemoryStorageManager.Instance.Save<bool>(QuestService.SpecialQuestTransition, true);
                        SceneManager.Instance.Load(SceneNames.QuestTop);
                    };
                    break;
                // 指定エリアのクエストに遷移
                case Banner.ActionValue.Name.Quest:
                    onTap = () =>
                    {
                        // The area is looked up at tap time from the action value's id. If it is
                        // not found, nothing is saved, but the quest top still loads.
                        var area = areaDao.FindById(actionValue.id);
                        if(area.IsDefined())
                            MemoryStorageManager.Instance.Save<Area>(MemoryStorageManager.StorageKey.SelectedArea, area.Get());
                        SceneManager.Instance.Load(SceneNames.QuestTop);
                    };
                    break;
                // デートに遷移
                case Banner.ActionValue.Name.Date:
                    onTap = () => SceneManager.Instance.Load(SceneNames.DateTop);
                    break;
                // ガチャに遷移
                case Banner.ActionValue.Name.Gacha:
                    onTap = () => SceneManager.Instance.Load(SceneNames.Gacha);
                    break;
                // モンスター強化に遷移
                case Banner.ActionValue.Name.EnhancementMonster:
                    onTap = () => SceneManager.Instance.Load(SceneNames.EnhancementMonster);
                    break;
                // モンスター進化に遷移
                case Banner.ActionValue.Name.EvolutionMonster:
                    onTap = () => SceneManager.Instance.Load(SceneNames.EvolutionMonster);
                    break;
                // モンスター一覧に遷移
                case Banner.ActionValue.Name.MonsterList:
                    onTap = () => SceneManager.Instance.Load(SceneNames.MonsterList);
                    break;
                // ともだちの森に遷移
                case Banner.ActionValue.Name.Friend:
                    onTap = () => SceneManager.Instance.Load(SceneNames.Friend);
                    break;
                // シリアルコード画面に遷移
                case Banner.ActionValue.Name.SerialCode:
                    onTap = () => SceneManager.Instance.Load(SceneNames.SerialCode);
                    break;
                default:
                    throw new InvalidOperationException();

            }
        }

        private void SetOnTapToWebView(Banner.ActionValue actionValue)
        {
            switch (actionValue.GetName())
            {
                case Banner.ActionValue.Name.Notice:
                    {
                        onTap = () =>
                        {
                            // The notice path is joined onto the API host, and the absolute URI is
                            // opened in the global menu's notice view.
                            Uri opt = GlobalSetting.Api.HostWithPath(actionValue.url);
                            GlobalMenuManager.Instance.OpenNotice(opt.AbsoluteUri);
                        };
                    }
                    break;
                case Banner.ActionValue.Name.Browser:
                    {
                        // The browser action opens the value's url as given, outside the game.
                        onTap = () => Application.OpenURL(actionValue.url);
                    }
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }
    }
}
