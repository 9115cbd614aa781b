/*
 * Builds the gacha selection screen and runs a draw from tap to result scene. Start sets up the
 * menu and back key, then Initialize clears the panels, starts the stone label refresh and, after
 * any tutorial explanation, requests the gacha list. The list response waits for banner downloads
 * before panels and the first banner are built. A panel tap goes through a stock check and a
 * confirm popup to RequestGachaDraw, whose success saves the result locally, stores it in memory
 * storage and fades into the GachaDirector scene.
 */
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.Tutorial.Gacha1;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Views.Tween.Player.Impl;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniLinq;


namespace Selririx.Moefan.Controllers.Gacha
{
    using GachaResult = Selririx.Moefan.Models.Entities.GachaResult;
    public class GachaController : SelririxMonoBehaviour
    {
        public CharacterTalkBalloonController characterTalkBalloonController;
        public BasicTweenPlayer talkBalloonNextArrow;
        public Text ownedStone;
        public Text ownedGachaPoint;
        public GameObject banner;
        public Image bannerImage;
        public GameObject gachaSelectUI;
        public GameObject gachaGrid;
        public GameObject gachaPanelPrefab;
        public TutorialGachaController tutorialGachaController;
        public GameObject overMaxMonsterStockWindowPrefab;
        /// <summary>
        /// Rebuilt by InitializeGachaPanels; it is null only until the first Initialize call, which
        /// is why that method checks for null before destroying old panels.
        /// </summary>
        private List<GachaPanelController> gachaPanelControllers;

        /// <summary>
        /// Passed by OnSubmitGacha as the first retry budget; with 1, a failed draw offers one
        /// retry popup and the retried request gets 0.
        /// </summary>
        private readonly int MaxRetryCount = 1;

        private PresentReceiveService presentReceiveService;
        private BannerDownloadService bannerDownloadService;

        /// <summary>
        /// Created in Awake, so it exists before any panel tap reads the local monster stock count
        /// or SaveGachaDrawResult appends to it.
        /// </summary>
        private UserMonsterDao userMonsterDao;
        
        /// <summary>
        /// Holds the single running stone refresh loop; ShowOwnedStone only starts a new loop while
        /// this is null.
        /// </summary>
        private Coroutine updateOwnedStoneCoroutine;

        private void Awake()
        {
            userMonsterDao = new UserMonsterDao();
        }

        private void Start()
        {
            // The layout is set and the fade-in started before the services and panels are built,
            // so the menu is in its gacha state while the list loads.
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.Gacha);

            if (GlobalMenuManager.Instance.IsFadeOut())
            {
                GlobalMenuManager.Instance.FadeIn(0.5f);
            }

            presentReceiveService = new PresentReceiveService(new UserPresentDao(), new UserMonsterDao());
            BannerDao bannerDao = new BannerDao();
            bannerDownloadService = new BannerDownloadService(bannerDao);

            // Registered once for the whole scene; the back key from the base screen loads the
            // Home scene, while popups push and remove their own actions on top of it.
            AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
            {
                SceneManager.Instance.Load(SceneNames.Home);
            });

            Initialize();
        }

        private void Initialize()
        {
            // Clearing first also hides gachaSelectUI until ShowGachaPanels adds at least one
            // panel.
            InitializeGachaPanels();
            ShowOwnedStone();
            // Gacha points are written once here, unlike the stone count, which the refresh loop
            // rewrites every 3 seconds.
            ownedGachaPoint.text = "{0}".Formats(UserDataManager.Instance.CurrentUser.gachaPoint);
            
            if (tutorialGachaController.IsTutorial())
            {
                // The explanation runs alongside the coroutine below, which polls until it
                // finishes; the loading indicator shown here and again in that coroutine's
                // callback covers the gap before the list arrives.
                tutorialGachaController.StartExplainTutorial(() =>
                {
                    GlobalMenuManager.Instance.ShowLoadIndicator();
                });
            }

            StartCoroutine(WaitFinishingExplainTutorial(() =>
            {
                GlobalMenuManager.Instance.ShowLoadIndicator();

                RequestGacha(() =>
                {
                    if (tutorialGachaController.IsTutorial())
                    {
                        // Runs only after the panels exist, because the exec tutorial receives the
                        // filled gachaPanelControllers list.
                        tutorialGachaController.StartGachaExecTutorial(gachaPanelControllers);
                    }
                    GlobalMenuManager.Instance.HideLoadIndicator();
                });
            }));
        }

        /// <summary>
        /// Yields once per frame while the explanation is unfinished; outside the tutorial it calls
        /// onFinish on its first step with no wait.
        /// </summary>
        private IEnumerator<YieldInstruction> WaitFinishingExplainTutorial(System.Action onFinish) {
            if (tutorialGachaController.IsTutorial())
            {
                while(!tutorialGachaController.IsFinishExplainTutorial)
                {
                    yield return null;
                }
            }
            
            onFinish();
        }

        private void ShowOwnedStone()
        {
            if (null == updateOwnedStoneCoroutine)
            {
                updateOwnedStoneCoroutine = StartCoroutine(UpdateOwnedStone());
            }
        }
        
        /// <summary>
        /// Endless loop stopped only when the MonoBehaviour's coroutines stop; each pass reads the
        /// wallet total and sleeps 3 seconds, so purchases show up within that delay.
        /// </summary>
        private IEnumerator<WaitForSeconds> UpdateOwnedStone(){
            while (true){
                var stone = UserDataManager.Instance.CurrentUser.wallet.GetTotal();
                ownedStone.text = "{0}".Formats(stone);
                yield return new WaitForSeconds(3f);
            }
        }

        private void RequestGacha(System.Action onSuccessAfter = null)
        {
            // Replaces a null callback with an empty one so ShowGachaListAfter can call it
            // unconditionally.
            onSuccessAfter = onSuccessAfter ?? (() => { });

            var req = new GachaApiRequest();
            req.ApiRequestHandler = new ApiRequestHandlerBasic<ApiDataSimple<GachaResult>>(res =>
                {
                    StartCoroutine(ShowGachaList(res.GetApiResponse().Data.entry, onSuccessAfter));
                },
                res =>
                {
                    // The loading indicator is hidden on failure; the boolean returned is
                    // interpreted by ApiRequestHandlerBasic, not here.
                    GlobalMenuManager.Instance.HideLoadIndicator();
                    return true;
                },
                null,
                () => {}
            );
            req.Send();
        }

        private IEnumerator<YieldInstruction> ShowGachaList(GachaResult gachaResult, System.Action onSuccessAfter)
        {

            // The response carries both the gacha list and its banners; banners are downloaded
            // before either is shown.
            var gachas = gachaResult.gachas;
            var banners = gachaResult.banners;

            var isLoadFinished = false;
            // LoadBanners completes through a callback rather than by ending the coroutine, so a
            // local flag is set in the callback and polled each frame below.
            StartCoroutine(LoadBanners(banners, () => { isLoadFinished = true; }));

            while (false == isLoadFinished)
            {
                yield return null;
            }

            // By this point DownloadBannerResources has reported completion, so ShowBanner can
            // load the first banner's sprite from what was fetched.
            ShowGachaListAfter(gachas, banners, onSuccessAfter);
        }

        private void ShowGachaListAfter(List<Models.Entities.Gacha> gachas, List<Banner> banners, System.Action onSuccessAfter)
        {
            ShowGachaPanels(gachas);
            ShowBanner(banners);
            
            onSuccessAfter();
        }

        private IEnumerator<YieldInstruction> LoadBanners(List<Banner> banners, System.Action onSuccessAfter)
        {
            // Waits one frame before starting the download.
            yield return null;
            DownloadBannerResources(banners, onSuccessAfter);
        }

        private void ShowBanner(List<Banner> banners)
        {
            // Only the first banner is shown; an empty list does nothing, and if LoadSprite yields
            // no sprite neither the image nor the messages appear.
            banners.FirstOption().ForEach(banner =>
            {
                var bannerStream = bannerDownloadService.LoadSprite(banner.id, banner.hash);

                bannerStream.ForEach(sprite =>
                {
                    ShowBannerImage(sprite);
                    ShowBannerInformation(banner);
                });
            });
        }

        private void DownloadBannerResources(List<Banner> banners, System.Action onDownloadBannerResourcesAfter)
        {
            // Keeps only banners whose id and hash are not already held, so cached banners are not
            // fetched again; the completion callback is passed through either way.
            var resourcesToDownload = banners.FilterNot(banner => bannerDownloadService.HasResource(banner.id, banner.hash));

            StartCoroutine(bannerDownloadService.DownloadResources(resourcesToDownload.Map(banner => new Tuple<long, string>(banner.id, banner.hash)), null, null, onDownloadBannerResourcesAfter, false));
        }

        public void OnTapGachaPanel(Models.Entities.Gacha gacha)
        {
            System.Action ShowGachaConfirmCallback = () =>
            {
                ShowGachaConfirm(gacha);
            };

            // Only non-stone gachas are subject to the monster stock limit below; stone draws skip
            // it.
            bool tradeTypeInRealStone = gacha.tradePatternType.GetMethod() ==
                                        GachaTradePatternType.Method.Stone;
            int stockNum = userMonsterDao.SelectAll().Count;
            int maxStockCount = UserDataManager.Instance.CurrentUser.maxMonsterStockCount;
            // Equality counts as full: with 100 monsters held and a maximum of 100, isExceeded is
            // true.
            bool isExceeded =  stockNum >= maxStockCount;
            if (false == tradeTypeInRealStone && isExceeded)
            {
                OverMaxMonsterStockWindowController overMax = GlobalMenuManager.Instance.OpenOverlay<OverMaxMonsterStockWindowController>(overMaxMonsterStockWindowPrefab);
                overMax.SetContextName("ガチャを引けません");
                // The confirm popup is handed to the overlay as its callback rather than being
                // opened here.
                overMax.Open(ShowGachaConfirmCallback);
            }
            else
            {
                ShowGachaConfirmCallback();
            }
        }

        private string GetGachaConfirmTitle(Models.Entities.Gacha gacha)
        {
            return gacha.name;
        }

        private string GetGachaConfirmMessage(Models.Entities.Gacha gacha)
        {
            if( gacha.tradePatternType.GetMethod() ==
               GachaTradePatternType.Method.Stone)
            {
                // For stone gachas the owned amount is refreshed from the wallet before the
                // message is built, so the popup shows the current balance rather than the value
                // from the list response.
                gacha.tradePatternType.ownedAmount = UserDataManager.Instance.CurrentUser.wallet.GetTotal();
                ShowOwnedStone();
            }


            // The label reads 初回 only when the cost is not fixed and this is the user's first draw
            // of the gacha; otherwise 1回. Both the cost and the owned amount pass through
            // FormatValueByTradePatternTypeMethod.
            return "{0}\n\n{1}：{2}　{3}\n（所持{4}　{5}）".Formats(
                gacha.description,
                (gacha.tradePatternType.IsCostFixed() == true || gacha.isFirst == false) ?
                "1回" : "初回",
                gacha.tradePatternType.name, FormatValueByTradePatternTypeMethod(gacha.tradePatternType.GetMethod(), gacha.GetTradePatternTypeRealCost()),
                gacha.tradePatternType.name, FormatValueByTradePatternTypeMethod(gacha.tradePatternType.GetMethod(), gacha.tradePatternType.ownedAmount)
            );
        }

        private string FormatValueByTradePatternTypeMethod(GachaTradePatternType.Method method, long value)
        {
            switch(method)
            {
                // Stone and gacha point amounts get comma grouping through NumberUtil; tickets and
                // any other method print the plain integer.
                case GachaTradePatternType.Method.Stone:
                case GachaTradePatternType.Method.GachaPoint:
                    return NumberUtil.ToStringWithComma(value);

                case GachaTradePatternType.Method.GachaTicket:
                default:
                    // integer as string
                    return "{0}".Formats(value);
            }
        }

        private string GetGachaConfirmQuestion(Models.Entities.Gacha gacha)
        {
            return "{0}を使用してガチャを回しますか？".Formats(gacha.tradePatternType.name);
        }

        private string GetGachaConfirmAborting(Models.Entities.Gacha gacha)
        {
            return "<color=red>所持{0}が不足しているためガチャを回せません。</color>".Formats(gacha.tradePatternType.name);
        }

        /// <summary>
        /// Chooses one of three popups: drawable, not drawable with stone (offers the payment
        /// window) or not drawable otherwise (only OK). The message is built first so stone
        /// balances are refreshed before UserCanDraw is asked.
        /// </summary>
        private void ShowGachaConfirm(Models.Entities.Gacha gacha)
        {
            string title = GetGachaConfirmTitle(gacha);
            string message = GetGachaConfirmMessage(gacha);
            string question = string.Empty;
            System.Action<PopupWindowView> popupActionGetter;

			if (gacha.UserCanDraw())
            {
                // Stone draws use the PremiumSummon action type; every other method uses Summon.
                PopupWindowActionType actionType = PopupWindowActionType.Summon;
                if(gacha.tradePatternType.GetMethod() ==
                   GachaTradePatternType.Method.Stone)
                {
                    actionType = PopupWindowActionType.PremiumSummon;
                }

                question = GetGachaConfirmQuestion(gacha);
                popupActionGetter = p =>
                {
                    p.AddAction(new PopupWindowAction(actionType, (view, content) =>
                    {
                        // Each button removes the back key action that this popup pushed below,
                        // keeping the back key stack in step with open popups.
                        AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                        view.Dismiss();
                        OnSubmitGacha(gacha);
                    }));
                    p.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, (view, content) =>
                    {
                        AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                        view.Dismiss();
                    }));

                    // While the popup is open the back key dismisses it; the earlier Home action
                    // stays under it on the stack.
                    AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
                    {
                        p.Dismiss();
                    });
			    };
            }
            else  if( gacha.tradePatternType.GetMethod() ==
               GachaTradePatternType.Method.Stone)
            {
                // The not-enough message is followed by a stone purchase question, and Yes opens
                // the payment window.
                question = GetGachaConfirmAborting(gacha) + "\n" + "<color=red>魔鉱石を購入しますか?</color>";
                popupActionGetter = p =>
                {
                    p.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, (view, content) =>
                    {
                        AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                        view.Dismiss();
                        OpenPaymentWindow();
                    }));
                    p.AddAction(new PopupWindowAction(PopupWindowActionType.No, (view, content) =>
                    {
                        AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                        view.Dismiss();
                    }));

                    AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
                    {
                        p.Dismiss();
                    });
				};
            }
            else
            {
                question = GetGachaConfirmAborting(gacha);
                popupActionGetter = p =>
                {
                    p.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (view, content) =>
                    {
                        // This branch blocks the back key instead of pushing an action, so OK must
                        // unblock it before dismissing.
                        AndroidBackKeyManager.Instance.UnblockBackKeyAction();
                        view.Dismiss();
                    }));

                    AndroidBackKeyManager.Instance.BlockBackKeyAction();
			    };
            }

            PopupWindowView popupWindow = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindow.Initialize(title, "{0}\n\n{1}".Formats(message, question), PopupWindowStyle.NormalWithMiddleCenter);
            popupActionGetter(popupWindow);
            popupWindow.Show();
        }

        private void OnSubmitGacha(Models.Entities.Gacha gacha)
        {
            // A fresh token is made per tap; retries reuse it by passing the same token down.
            RequestGachaDraw(gacha, GenerateRequestToken(), MaxRetryCount);
        }

        /// <summary>
        /// retryCount defaults to 0, which means a failure offers no retry popup.
        /// </summary>
        private void RequestGachaDraw(Models.Entities.Gacha gacha, string token, int retryCount = 0)
        {
            Debug.Log("start RequestGachaDraw token: "+token);

            if (gacha.tradePatternType.GetMethod() ==
                GachaTradePatternType.Method.Stone)
            {
                // The owned stone amount is reread from the wallet right before sending, since it
                // is part of the request along with the method and real cost.
                gacha.tradePatternType.ownedAmount = UserDataManager.Instance.CurrentUser.wallet.GetTotal();
                ShowOwnedStone();
            }

            var req = new GachaDrawApiRequest(gacha.id, gacha.tradePatternType.GetMethod(), gacha.tradePatternType.ownedAmount, gacha.GetTradePatternTypeRealCost(), token);
            var ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<ApiDataSimple<GachaDrawResult>>(r =>
			{
				var gachaDrawResult = r.GetApiResponse().Data.entry;
				SaveGachaDrawResult(gachaDrawResult);
				ShowOwnedStone();
				// The draw result is handed to the GachaDirector scene through memory storage
				// under this key before that scene is loaded.
				MemoryStorageManager.Instance.Save("GachaDirector.GachaDrawResult", gachaDrawResult);

				if (tutorialGachaController.IsTutorial())
				{
					tutorialGachaController.FinishGachaTutorial();
				}

				KPIManager.Instance.SetCustomTrack(KPIManager.TrackTarget.GachaDrew, gacha.id);

				// The scene change waits for a half-second fade to black.
				GlobalMenuManager.Instance.FadeOut(0.5f, Color.black, () => SceneManager.Instance.Load(SceneNames.GachaDirector));
			},
			r =>
			{
				Debug.Log("GachaDrawApiRequest Failure!!!!");
				var errorCode = r.GetApiResponse().Error;

				// A not-found error sends the user to the title screen through a dialog,
				// regardless of remaining retries.
				if (errorCode.IsDefined() && errorCode == GachaDrawApiRequest.ErrorCodeNotFound)
				{
					var notFoundTitle = "確認";
					var notFoundMessage = GachaDrawApiRequest.ErrorWordNotFound;
					OpenDialogPopupWindowToGoToTitle(notFoundTitle, notFoundMessage);
					return false;
				}
				else if (retryCount > 0)
				{
					var title = "確認";
					var message = "通信エラーが発生しました。\nリトライしますか？";
					// With the budget from OnSubmitGacha, the first failure shows this popup and
					// confirming resends with retryCount 0; a second failure falls through to
					// return true.
					GlobalMenuManager.Instance.OpenConfirmPopupWindow(title, message, () =>
					{
						RequestGachaDraw(gacha, token, retryCount - 1);
					});
					return false;
				}

				return true;
			});
			// UseRetry is a setting on the handler itself, separate from the popup retry counted
			// by retryCount.
			ApiRequestHandler.UseRetry = true;
			req.ApiRequestHandler = ApiRequestHandler;

			req.Send();
        }

        private void OpenDialogPopupWindowToGoToTitle(string title, string message)
        {
            GlobalMenuManager.Instance.OpenDialogPopupWindow(title, message, () =>
            {
                SceneManager.Instance.Load(SceneNames.Title);
            });
        }

        private void SaveGachaDrawResult(GachaDrawResult gachaDrawResult)
        {
			// User data is renewed from the server's copy first, so the wallet total read by
			// ShowOwnedStone afterwards reflects the draw's cost.
			UserDataManager.Instance.Renew(gachaDrawResult.user);

            if (gachaDrawResult.gotUserMonsters.Count > 0)
            {
                var userMonsters = userMonsterDao.SelectAll();
                // Only monsters not sent to the present box are added to the local stock; the
                // whole list is then saved back.
                userMonsters.AddRange(gachaDrawResult.gotUserMonsters.Filter(l => false == l.isInPresentBox).Map(l => l.monster));
                userMonsterDao.Save(userMonsters);

                AlbumMonsterDao albumMonsterDao = new AlbumMonsterDao();

                var albumMonsters = albumMonsterDao.SelectAll();
                Debug.Log("BEFORE:: albumMonsters -- " + albumMonsters.Filter(l => l.isOwned).Count);
                // Album ownership is marked for every drawn monster, including those in the
                // present box; entries with no matching album monster are skipped.
                gachaDrawResult.gotUserMonsters.ForEach(l =>
                {
                    var target = albumMonsters.FindOption(a => a.monster.id == l.monster.monster.id);
                    if (target.IsDefined())
                    {
                        target.Get().isOwned = true;
                    }
                });
                Debug.Log("AFTER:: albumMonsters -- " + albumMonsters.Filter(l => l.isOwned).Count);

                albumMonsterDao.Save(albumMonsters);
            }

			// Present box contents are not updated directly here; PresentReceiveService is told to
			// reserve an update.
			if (gachaDrawResult.gotUserMonsters.Exists(l => l.isInPresentBox))
			{
				presentReceiveService.ReserveUpdate();
			}
        }

        private string GenerateRequestToken()
        {
            // Guid format N is 32 hex digits without hyphens; that string is then hashed by the
            // ToMD5HexDigest extension.
            return System.Guid.NewGuid().ToString("N").ToMD5HexDigest();
        }

        private void ShowBannerInformation(Banner banner)
        {
            characterTalkBalloonController.SetCharacterEmote(1);

            // During the tutorial the emote is still set but no banner messages or voices play.
            if (tutorialGachaController.IsTutorial()) 
            {
                return;
            }

            banner.GetMessages().ForEach(
                messages =>
                {
                    if(0 < messages.Count)
                    {
                        // The first message plays now and the rest are passed along, so
                        // PlayBannerMessage can chain through them in order.
                        var current = messages.FirstOption().Get();
                        var others = messages.Skip(1).ToList();
                        PlayBannerMessage(current, others);
                    }
                }
            );
        }

        /// <summary>
        /// Plays one message and recurses from the balloon's completion callback: with messages A,
        /// B, C it plays A with [B, C], then B with [C], then C with an empty list, which stops the
        /// voice and closes the balloon.
        /// </summary>
        private void PlayBannerMessage(BannerMessage current, List<BannerMessage> others)
        {
            // Messages without a voice id show text only; any earlier voice is stopped only after
            // the last message.
            if(current.voiceId != null)
            {
                var voice = MonsterResourceManager.Instance.ReadLineaVoice(current.voiceId);
                AudioManager.PlayForVoice(voice);
            }

            characterTalkBalloonController.DisplayOn(null, current.timeline, current.body, () => {
                if (0 < others.Count)
                {
                    var next = others.FirstOption().Get();
                    var rest = others.Skip(1).ToList();
                    PlayBannerMessage(next, rest);
                }
                else
                {
                    AudioManager.StopVoice();
                    talkBalloonNextArrow.gameObject.SetActive(false);
                    characterTalkBalloonController.DisplayOff();
                }
            });

            // The next arrow plays only while more messages remain; after the last one it is
            // hidden.
            if (0 < others.Count)
            {
                talkBalloonNextArrow.Play();
            }
        }

        private void ShowGachaPanels(List<Models.Entities.Gacha> gachas)
        {
            // Old panels are destroyed first, so calling this again replaces the list instead of
            // adding to it.
            InitializeGachaPanels();
            gachas.ForEach(gacha =>
            {
                // Activated inside the loop, so an empty gacha list leaves the selection UI
                // hidden.
                gachaSelectUI.gameObject.SetActive(true);
                var panel = Instantiate(gachaPanelPrefab).GetComponent<GachaPanelController>();
                gachaGrid.transform.AppendChild(panel.gameObject.transform);
                panel.Initialize(gacha);
                // Each panel reports taps through its onTap event, which leads to OnTapGachaPanel
                // with that panel's gacha.
                panel.onTap += OnTapGachaPanel;
                gachaPanelControllers.Add(panel);
            });
        }

		private void InitializeGachaPanels()
		{
            if (null != gachaPanelControllers)
            {
                gachaPanelControllers.ForEach(g =>
                    {
                        Destroy(g.gameObject);
                    }
                );
            }

            gachaPanelControllers = new List<GachaPanelController>();
            gachaSelectUI.gameObject.SetActive(false);
		}

        public void ShowBannerImage(Sprite banner)
        {
            this.banner.gameObject.SetActive(true);
            bannerImage.overrideSprite = banner;
        }

        public void OpenPaymentWindow()
        {
            // The second callback sends the user to the title scene; the first does nothing.
            GlobalMenuManager.Instance.OpenPaymentWindow(() => { }, () => { SceneManager.Instance.Load(SceneNames.Title); }, null);
        }
    }
}
