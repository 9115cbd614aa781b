/*
 * Runs the home screen. Start sets up the services, picks the character for the emote panel and
 * branches on the user's tutorial status. A user who has cleared the tutorial is shown the notice
 * if it is unread, then goes through the login bonus flow. That flow receives the bonus, shows one
 * overlay window per bonus item (event item first, then main item), then a gacha-point dialog, and
 * finally AfterLoginBonus. AfterLoginBonus restores the home menu, shows the ad placement,
 * refreshes the petition and present counts and plays the greeting. Each step starts the next from
 * its own callback.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Controllers.LoginBonus;
using Selririx.Moefan.Controllers.Tutorial.Home1;
using Selririx.Moefan.Controllers.Tutorial.Home2;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using static Selririx.Moefan.Models.Entities.User;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using TutorialStatus = Selririx.Moefan.Models.Entities.User.TutorialStatus;

namespace Selririx.Moefan.Controllers.Home
{
    public class HomeStageController : SelririxMonoBehaviour
    {
        public EmoteCharacterPanelController emoteCharacterPanelController;
        public GameObject loginBonusWindowPrefab;
        public GameObject overlayWebViewWindowPrefab;
        public TutorialHome1Controller tutorialHome1Controller;
        public TutorialHome2Controller tutorialHome2Controller;

        private ConfigurationDao configurationDao;
        private UserMonsterDao userMonsterDao;
        private UserFriendReceivedPetitionDao userFriendReceivedPetitionDao;
        private PresentReceiveService presentRecieveService;
        private LoginBonusReceiveService loginBonusReceiveService;
        private NoticeReadService noticeReadService;
        private OverlayWebViewWindowController noticeOverlayWebViewWindowController;

        /// <summary>
        /// Timeline labels passed to OneTalkOpen. Event bonuses use EventLoginBonusTimeLineLabel
        /// and main bonuses use MainLoginBonusTimeLineLabel.
        /// </summary>
        private static readonly string MainLoginBonusTimeLineLabel = "笑い";
        private static readonly string EventLoginBonusTimeLineLabel = "大笑い";

        /// <summary>
        /// Head of a singly linked list of renderers. It lets a variable number of bonus windows be
        /// shown one after another with a single final callback.
        /// </summary>
        private class LoginBonusRendererChain
        {
            private LoginBonusRenderer firstRenderer;
            /// <summary>
            /// The first renderer becomes the head. Later ones are handed down the list and
            /// attached after the last node, so display order is append order.
            /// </summary>
            public void Append(LoginBonusRenderer renderer)
            {
                if (firstRenderer != null) {
                    firstRenderer.Append(renderer);
                } else {
                    firstRenderer = renderer;
                }
            }
            /// <summary>
            /// With nothing appended, the callback runs at once, so the caller's continuation still
            /// happens when there are no items.
            /// </summary>
            public void Render(Action callback)
            {
                if (firstRenderer != null) {
                    firstRenderer.Render(callback);
                } else {
                    callback();
                }
            }
        }

        /// <summary>
        /// Shows one login bonus result in its own overlay window and, once that window is closed,
        /// passes control to the next renderer in the list.
        /// </summary>
        private class LoginBonusRenderer
        {
            private LoginBonusReceiveResult.Result result;
            private LoginBonusRenderer next;
            private PresentReceiveService presentReceiveService;
            private EmoteCharacterPanelController emoteCharacterPanelController;
            private GameObject prefab; //Instantiate元
            private String timeLineLabel;
            private bool isEvent;
            public LoginBonusRenderer(PresentReceiveService presentReceiveService, EmoteCharacterPanelController emoteCharacterPanelController, GameObject prefab, String timeLineLabel, LoginBonusReceiveResult.Result result, bool isEvent)
            {
                this.presentReceiveService = presentReceiveService;
                this.emoteCharacterPanelController = emoteCharacterPanelController;
                this.prefab = prefab;
                this.timeLineLabel = timeLineLabel;
                this.result = result;
                this.isEvent = isEvent;
            }
            /// <summary>
            /// Recurses to the tail. Appending n renderers walks the whole list each time.
            /// </summary>
            public void Append(LoginBonusRenderer append)
            {
                if (next != null) {
                    next.Append(append);
                } else {
                    next = append;
                }
            }
            public void Render(Action callback)
            {
                // Asks the present service to reserve an update. AfterLoginBonus later refreshes
                // presents when IsReserved or ExistsExpired reports true.
                presentReceiveService.ReserveUpdate();

                var loginBonusController = GlobalMenuManager.Instance.OpenOverlay<LoginBonusController>(prefab);
                loginBonusController.RenderResult(result, isEvent);
                emoteCharacterPanelController.OneTalkOpen(timeLineLabel, result.message);

                // Event bonuses always play the voice id carried by the result. Main bonuses fall
                // back to a random one of two fixed ids when the result carries none.
                if (isEvent) {
                    PlayVoice(result.voiceId);
                } else {
                    if (result.voiceId != null) {
                        PlayVoice(result.voiceId);
                    } else {
                        List<String> voiceList = new List<String>{"010", "011"};
                        // The integer overload of Random.Range excludes its maximum, so the index
                        // is 0 or 1.
                        String voiceId = voiceList[UnityEngine.Random.Range(0,2)];
                        PlayVoice(voiceId);
                    }
                }

                // The next window, or the final callback, runs only from the close handler, so
                // windows appear strictly one at a time and the panel's talk is closed before the
                // next one opens.
                loginBonusController.CloseCallBack = () => {
                    emoteCharacterPanelController.OneTalkClose();
                    if (next != null) {
                        next.Render(callback);
                    } else {
                        callback();
                    }
                };
            }
            private void PlayVoice(String voiceId) {
                AudioClip clip = MonsterResourceManager.Instance.ReadLineaVoice(voiceId);
                AudioManager.PlayForVoice(clip);
            }
        }

        /// <summary>
        /// InitializeComponents must run before SetEmoteLeaderMonster, because that method reads
        /// userMonsterDao.
        /// </summary>
        void Start()
        {
            InitializeLayout();
            InitializeComponents();
            SetEmoteLeaderMonster();

            TutorialStatus tutorialStatus = UserDataManager.Instance.CurrentUser.tutorialStatus;

            // The Home1 and Home2 tutorials take over the screen through their own controllers.
            // The notice and login bonus are handled only for a cleared tutorial.
            switch (tutorialStatus) {
                case TutorialStatus.Home1:
                    HomeMenuOn();
                    tutorialHome1Controller.StartTutorial(this);
                    break;
                case TutorialStatus.Home2:
                    HomeMenuOn();
                    tutorialHome2Controller.StartTutorial(this);
                    break;
                case TutorialStatus.Clear:
                    HomeMenuOn();

                    // An unread notice is shown first. ReceiveLoginBonus is its close callback, so
                    // the bonus flow waits until the notice is dismissed.
                    if (noticeReadService.IsRead()) {
                        ReceiveLoginBonus();
                    } else {
                        GlobalMenuManager.Instance.OpenNotice(configurationDao.LoadOrException().noticeTopUrl, ReceiveLoginBonus);
                    }
                    break;
                default:
                    String message = "チュートリアルデータエラー";
                    // Any other status shows an alert, with the same text as title and body, and
                    // returns to the title scene once it is closed.
                    GlobalMenuManager.Instance.OpenAlertPopupWindow(message, message, () => SceneManager.Instance.Load(SceneNames.Title));
                    break;
            }
        }

        /// <summary>
        /// When the bonus is already received, the windows and dialog are skipped and the screen
        /// goes straight to AfterLoginBonus.
        /// </summary>
        private void ReceiveLoginBonus()
        {
            if (!loginBonusReceiveService.IsReceived()) {
                loginBonusReceiveService.Receive(result => {
                    // Item windows are shown only if the result has an event or a main item. The
                    // donation dialog is always checked afterwards, with AfterLoginBonus as its
                    // final step.
                    if (result.eventItem != null || result.mainItem != null) {
                        RenderLoginBonus(result, delegate {
                            RenderDonation(result, () => AfterLoginBonus());
                        });
                    } else {
                        RenderDonation(result, () => AfterLoginBonus());
                    }
                });
            } else {
                AfterLoginBonus();
            }
        }
        /// <summary>
        /// HomeMenuOn runs here as well as in Start, so the menu layout and banner are reset after
        /// the bonus screens changed the layout.
        /// </summary>
        private void AfterLoginBonus()
        {
            HomeMenuOn();

            // Everything after the placement runs inside its callback, so the counts and greeting
            // wait until the placement step has finished.
            TapjoyPlacementManager.Instance.ShowPlacementByCache(TapjoyPlacementManager.PlacementNames.HomeTop, delegate {
                int friendReceivedPetitionCount = userFriendReceivedPetitionDao.SelectAll().Count;
                GlobalMenuManager.Instance.SetFriendReceivedPetitionCount(friendReceivedPetitionCount);

                // The present list is fetched again only when an update was reserved or an expired
                // present exists. Otherwise the greeting plays straight away.
                if (presentRecieveService.IsReserved() || presentRecieveService.ExistsExpired())
                {
                    presentRecieveService.Update(newList => {
                        GlobalMenuManager.Instance.SetPresentCount(newList.Count);
                        Greeting();
                    });
                }
                else
                {
                    Greeting();
                }
            });
        }
        private void InitializeLayout()
        {
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.None);
        }
        private void InitializeComponents()
        {
            configurationDao = new ConfigurationDao();
            userMonsterDao = new UserMonsterDao();
            UserPresentDao userPresentDao = new UserPresentDao();

            presentRecieveService = new PresentReceiveService(userPresentDao, userMonsterDao);
            loginBonusReceiveService = new LoginBonusReceiveService();
            noticeReadService = new NoticeReadService();
            userFriendReceivedPetitionDao = new UserFriendReceivedPetitionDao();
        }

        // あいさつ表示でリーダーモンスターを指定する
        private void SetEmoteLeaderMonster()
        {
            // ログボ結果画面からの場合は指定のモンスターを表示
            Option<UserMonster> userMonsterOpt = GetUserMonsterFromResult();
            // A monster id stored by the result screen takes priority. The user's leader monster
            // is the fallback.
            if (!userMonsterOpt.IsDefined()) {
                // リーダーモンスター
                userMonsterOpt = userMonsterDao.FindById(UserDataManager.Instance.CurrentUser.leaderUserMonsterId);
            }
            // With neither monster found, the scene returns to the title and the emote panel is
            // left uninitialized.
            if (!userMonsterOpt.IsDefined()) {
                SceneManager.Instance.Load(SceneNames.Title);
                return;
            }
            UserMonster userMonster = userMonsterOpt.Get();
            emoteCharacterPanelController.Initialize(userMonster.monster.GetImageId(), userMonster.currentLoveLevel.level);
        }
        private Option<UserMonster> GetUserMonsterFromResult()
        {
            // The id is read with PopLoad from memory storage under the result-screen key. An
            // empty option means the leader is used.
            Option<long> userMonsterIdOpt = MemoryStorageManager.Instance.PopLoad<long>(MemoryStorageManager.StorageKey.HomeGreetingUserMonsterIdFromResult);
            if (userMonsterIdOpt.IsDefined()) {
                long userMonsterId = userMonsterIdOpt.GetOrException();
                return userMonsterDao.FindById(userMonsterId);
            }
            return new None<UserMonster>();
        }

        private void SetEmoteNavigator()
        {
            // Puts the fixed navigator character in the panel for the login bonus windows. The
            // leader is put back by RenderLoginBonusCallbackCoroutine.
            emoteCharacterPanelController.Initialize(1L, 1, true);
        }

        private void HomeMenuOn()
        {
            // The banner is destroyed before it is initialized again, since this runs both in
            // Start and after the login bonus.
            GlobalMenuManager.Instance.DestroyBanner();
            GlobalMenuManager.Instance.InitializeBanner();
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.Home);
        }

        // おへんじ
        private void Greeting()
        {
            emoteCharacterPanelController.HomeGreeting();
            // After the greeting, the Android back key is set to exit the application.
            AndroidBackKeyManager.Instance.SetApplicationExitAction();
        }

        /// <summary>
        /// Counts the donations of gacha-point kind and sums their amounts. For example, donations
        /// of 100 and 50 points give count 2 and amount 150, shown with comma grouping.
        /// </summary>
        private void RenderDonation(LoginBonusReceiveResult result, Action callback)
        {
            long count = 0;
            long amount = 0;
            foreach (LoginBonusReceiveResult.Donation donation in result.donations) {
                if (donation.GetKind() == LoginBonusReceiveResult.Donation.Kind.GachaPoint) {
                    count++;
                    amount += donation.amount;
                }
            }

            // With no gacha-point donation, no dialog opens and the callback runs immediately.
            if (count > 0) {
                String message = "{0}回助っ人に連れて行ってもらいました。\n\nガチャポイントを{1}ポイント獲得しました。".Formats(count, NumberUtil.ToStringWithComma(amount));
                GlobalMenuManager.Instance.OpenDialogPopupWindow("ガチャポイント獲得", message, callback);
            } else {
                callback();
            }
        }

        private void RenderLoginBonus(LoginBonusReceiveResult result, Action callback)
        {
            StartCoroutine(RenderLoginBonusCoroutine(result, callback));
        }
        /// <summary>
        /// The 0.3 s fade-out is given 0.4 s so it completes before the character and layout switch
        /// behind it. The fade-in then gets its full 0.5 s before the first window opens.
        /// </summary>
        private IEnumerator RenderLoginBonusCoroutine(LoginBonusReceiveResult result, Action callback)
        {
            WhiteFadeOut(0.3f);
            yield return new WaitForSeconds(0.4f);

            SetEmoteNavigator();
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.None);

            WhiteFadeIn(0.5f);
            yield return new WaitForSeconds(0.5f);

            LoginBonusRendererChain chain = new LoginBonusRendererChain();
            // Event items are appended before main items, so the event window is shown first. An
            // empty option adds nothing.
            result.GetEventItem().Each(v => chain.Append(new LoginBonusRenderer(presentRecieveService, emoteCharacterPanelController, loginBonusWindowPrefab, EventLoginBonusTimeLineLabel, v, true)));
            result.GetMainItem().Each(v => chain.Append(new LoginBonusRenderer(presentRecieveService, emoteCharacterPanelController, loginBonusWindowPrefab, MainLoginBonusTimeLineLabel, v, false)));
            chain.Render(() => RenderLoginBonusCallback(callback));
        }
        private void RenderLoginBonusCallback(Action callback) {
            StartCoroutine(RenderLoginBonusCallbackCoroutine(callback));
        }
        /// <summary>
        /// Mirrors the entry transition: fade out, restore the leader monster and home layout, fade
        /// in. The callback runs only after the fade-in wait.
        /// </summary>
        private IEnumerator RenderLoginBonusCallbackCoroutine(Action callback)
        {
            WhiteFadeOut(0.3f);
            yield return new WaitForSeconds(0.4f);

            SetEmoteLeaderMonster();
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.Home);

            WhiteFadeIn(0.5f);
            yield return new WaitForSeconds(0.5f);

            callback();
        }
        /// <summary>
        /// Fades out to black over the given number of seconds.
        /// </summary>
        private void WhiteFadeOut(float time) {
            GlobalMenuManager.Instance.FadeOut(time, Color.black);
        }
        /// <summary>
        /// Fades back in over the given time, passing null as the second argument.
        /// </summary>
        private void WhiteFadeIn(float time) {
            GlobalMenuManager.Instance.FadeIn(time, null);
        }
    }
}
