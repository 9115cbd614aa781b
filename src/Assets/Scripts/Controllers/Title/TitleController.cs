/*
 * Runs the title screen from first fade-in to the hand-off into the next scene. Start builds the
 * shared DAO and service objects, fades in, makes sure a default font file exists, then plays the
 * intro tweens and a title voice. The phase field gates screen taps: taps do nothing until the
 * take-over button tween ends, after which a tap either logs in to an existing account or opens
 * account creation. After login, control passes through a callback chain: database download,
 * banner download, resource plan or version check, unplayed date result check, then uncommitted
 * quest check. The chain ends in GoTo, which fades out while the next scene loads, or in a direct
 * Battle load. Each popup pushes an Android back-key action that dismisses it and resets the phase
 * to ApplyNext.
 */
#pragma warning disable 618

using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Views;
using Selririx.Moefan.Views.Tween.Player.Impl;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections;
using System.Collections.Generic;
using UniRx;
using UnityEngine;
using UnityEngine.Assertions;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Title
{
    /// <summary>
    /// The public fields are assigned in the scene. Start and the animation methods dereference
    /// them without null checks, so each must be set.
    /// </summary>
    public class TitleController : SelririxMonoBehaviour
    {
        /// <summary>
        /// BeginAnimation covers the time until the intro tweens finish. ApplyNext waits for a tap.
        /// FadeOut means a tap was accepted, so further taps fall through the switch in
        /// OnMouseDown. Cancel buttons, the back key and a failed login move the phase back to
        /// ApplyNext.
        /// </summary>
        private enum TitlePhase { 
            BeginAnimation,
            ApplyNext,
            FadeOut
        }

        /// <summary>
        /// Starts at BeginAnimation, the enum's first value, so taps are also ignored during the
        /// fade-in and the font check, before Start assigns it explicitly.
        /// </summary>
        private TitlePhase phase;
        public BasicTweenPlayer titleTweenPlayer;
        public BasicTweenPlayer character1TweenPlayer;
        public BasicTweenPlayer character2TweenPlayer;
        public BasicTweenPlayer takeOverButtonTweenPlayer;
        public BasicTweenPlayer repairButtonTweenPlayer;
        public BasicTweenPlayer applicationVersionTweenPlayer;
        public ParticleSystem logoParticle;
        public GameObject startButtonObject;
        public GameObject takeOverButtonObject;
        public GameObject repairButtonObject;
        public GameObject buttonParentObject;
        public GameObject popupWindowAccountCreatePrefab;
        public GameObject popupWindowAccountTakeOverPrefab;
        public GameObject agreementWindowPrefab;
        public Text applicationVersionText;
        // 非ダウンロードのタイトル用特殊コール
        public AudioClip defaultAudioClip;

        private GameObject buttonObject;
        /// <summary>
        /// Interval of the start-button flash while waiting for a tap. StartFadeOut flashes fifty
        /// times faster (1 second becomes 0.02 seconds) and waits this full value before the black
        /// fade begins.
        /// </summary>
        public float flashSecond = 1f;
        private ResourceDownloadService resourceDownloadService;
        private DatabaseDownloadService databaseDownloadService;
        private DateTransactionService dateTransactionService;
        private QuestTransactionService questTransactionService;
        private BannerDownloadService bannerDownloadService;
        private AccountService accountSerivce;
        private HelpDao helpDao;
        private Button takeOverButton;
        private Button repairButton;

        /// <summary>
        /// Every service is built before FadeIn is called, because the callbacks and later taps use
        /// these fields. Several DAO instances are shared between services: dateFinishresultDao
        /// goes to both the resource download and date transaction services, and configurationDao
        /// and presentReceiveService go to both the database download and quest transaction
        /// services.
        /// </summary>
        void Start()
        {
            takeOverButton = takeOverButtonObject.GetComponent<Button>();
            repairButton = repairButtonObject.GetComponent<Button>();

            var resourceDownloadPlanDao = new ResourceDownloadPlanDao();
            var userMonsterDao = new UserMonsterDao();
            var monsterParameterDao = new MonsterParameterDao();
            var monsterRecipeDao = new MonsterRecipeDao();
            var userPresentDao = new UserPresentDao();
            var areaDao = new AreaDao();
            var questDao = new QuestDao();
            var clearedQuestDao = new ClearedQuestDao();
            var userFriendDao = new UserFriendDao();
            var userRecommendFriendDao = new UserRecommendFriendDao();
            var userFriendSentPetitionDao = new UserFriendSentPetitionDao();
            var userFriendReceivedPetitionDao = new UserFriendReceivedPetitionDao();
            var dateFinishresultDao = new DateFinishResultDao();
            var userAreaKeyDao = new UserAreaKeyDao();
            var userUnlockAreaDao = new UserUnlockAreaDao();
            var playedQuestDao = new PlayedQuestDao();
            var questTransactionDao = new QuestTransactionDao();
            var configurationDao = new ConfigurationDao();
            var bannerDao = new BannerDao();
            var accountDao = new AccountDao();
            var tutorialReportStatusDao = new TutorialReportStatusDao();
            this.helpDao = new HelpDao();
            var questStartRequestDao = new QuestStartRequestDao();

            var presentReceiveService = new PresentReceiveService(userPresentDao, userMonsterDao);
            var questService = new QuestService(areaDao, questDao, clearedQuestDao, playedQuestDao, userAreaKeyDao, userUnlockAreaDao, new AreaCategoryMessageDao());
            var friendService = new FriendService(userFriendDao, userRecommendFriendDao, userFriendSentPetitionDao,
                                                  userFriendReceivedPetitionDao);

            this.bannerDownloadService = new BannerDownloadService(bannerDao);
            this.resourceDownloadService = new ResourceDownloadService(resourceDownloadPlanDao, accountDao, dateFinishresultDao);
            this.databaseDownloadService = new DatabaseDownloadService(monsterParameterDao, monsterRecipeDao, userMonsterDao,
                                                                       new AlbumInfoDao(), new AlbumMonsterDao(), presentReceiveService, questService, friendService,
                                                                       this.bannerDownloadService, configurationDao);
            this.dateTransactionService = new DateTransactionService(dateFinishresultDao);
            this.accountSerivce = new AccountService(accountDao, tutorialReportStatusDao);
            this.questTransactionService = new QuestTransactionService(questTransactionDao, questStartRequestDao, questDao, areaDao,
                                                                    userMonsterDao, userAreaKeyDao, configurationDao, presentReceiveService);

            // Appends the version to whatever label text the scene already holds, so the prefix
            // comes from the scene.
            this.applicationVersionText.text += GlobalSetting.ApplicationVersion;

            // Everything below is nested in callbacks. The 1-second fade from white finishes
            // first, then the font check completes, and only then do the animations, title call
            // and BGM start.
            GlobalMenuManager.Instance.FadeIn(1f, Color.white, () =>
            {
                this.DefaultFontCheck(() =>
                {
                    this.phase = TitlePhase.BeginAnimation;

                    // Only the take-over button tween's completion calls BeginningAnimationEnded,
                    // so taps are enabled when that tween ends. The repair button and version
                    // tweens start at the same moment but nothing waits for them.
                    this.titleTweenPlayer.Play(() =>
                    {
                        this.takeOverButtonTweenPlayer.Play(() => { this.BeginningAnimationEnded(); });
                        this.repairButtonTweenPlayer.Play();
                        this.applicationVersionTweenPlayer.Play();
                    });

                    this.logoParticle.Play();
                    this.character1TweenPlayer.Play();
                    this.character2TweenPlayer.Play();

                    TapjoyPlacementManager.Instance.PreLoad ();
                    AndroidBackKeyManager.Instance.SetApplicationExitAction();

                    // The voice starts after the coroutine's 0.8-second delay, while the intro
                    // tweens are still running.
                    this.TitleCall();
                    AudioManager.PlayForBGMByBGMKey(BGMKey.Title);
                });
            });
        }

        /// <summary>
        /// If LoadDefaultFontFromFile returns a font, the callback runs at once. Otherwise the font
        /// bytes are requested, written to default.unity3d under the Fonts folder of
        /// ResourceDownloadService.RootDirectory, and loaded. Every DownloadableTextInjector
        /// already in the scene is then told to Load again before the callback runs.
        /// </summary>
        private void DefaultFontCheck (Action callback) {
            var directoryPath = ResourceDownloadService.RootDirectory + "/Fonts";
            var filePath = directoryPath + "/default.unity3d";
            var font = DownloadableTextInjector.LoadDefaultFontFromFile ();
            if (font != null) {
                callback.Invoke ();
            } else {
                var request = new DownloadDefaultFontApiRequest();
                request.ApiRequestHandler = new ApiRequestHandlerWithLoadingIndicator<byte[]>((rr) => {
                    var res = rr.GetApiResponse();
                    var bytes = res.Data;
                    // The Fonts folder is created on first download only, so that Save has a
                    // directory to write into.
                    if (!ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.ExistsDirectory(directoryPath))
                    {
                        ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.CreateDirectory(directoryPath);
                    }
                    ApplicationSelririxMonoBehaviour<FileStorageManager>.Instance.Save(filePath, bytes);
                    // Loads from the file just written. The return value is not used; the
                    // injectors below call Load themselves.
                    DownloadableTextInjector.LoadDefaultFontFromFile ();
                    // These injectors already exist in the scene, so they must reload after the
                    // font appears, or they would keep the state they had when no font was
                    // available.
                    var downloadableTextInjectors = FindObjectsOfType<DownloadableTextInjector> ();
                    foreach (var d in downloadableTextInjectors) {
                        d.Load ();
                    }
                    callback.Invoke ();
                }, null, null);

                request.Send();
            }
        }

        private void TitleCall() {
            StartCoroutine(TitleCallCoroutine());
        }

        /// <summary>
        /// The index stays 0, the bundled defaultAudioClip, unless ExistDownloadResource reports
        /// downloaded resources. In that case a voice id stored in memory storage is used; PopLoad
        /// takes it out, so it applies only once. Without a stored id, Random.Range(0, 3) on ints
        /// picks 0, 1 or 2, because the upper bound is exclusive. For example, a stored id of 2
        /// leads to ReadVoice(2, "002", true). A stored id outside 0 to 2 reaches the default case
        /// and throws.
        /// </summary>
        private IEnumerator TitleCallCoroutine() {
            yield return new WaitForSeconds(0.8f);
            var index = 0;
            if (this.accountSerivce.ExistDownloadResource()) {
                var voiceId = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.PopLoad<int>(MemoryStorageManager.StorageKey.TitleCallVoiceId);
                if (voiceId.IsDefined()) {
                    index = voiceId.Get();
                } else {
                    index = UnityEngine.Random.Range(0, 3);
                }
            }
            AudioClip targetAudioClip = null;
            switch (index) {
                case 0:
                    targetAudioClip = this.defaultAudioClip;
                    break;
                case 1:
                    targetAudioClip = MonsterResourceManager.Instance.ReadVoice(1, "002", true);
                    break;
                case 2:
                    targetAudioClip = MonsterResourceManager.Instance.ReadVoice(2, "002", true);
                    break;
                default:
                    throw new InvalidOperationException("targetAudioClip-index is out of range: " + index);
            }
            AudioManager.PlayForVoice(targetAudioClip);
        }

        /// <summary>
        /// Parameterless entry for the button event. Passing nulls leaves both input fields empty.
        /// </summary>
        public void OnTakeOverButton()
        {
            this.OnTakeOverButton(null, null);
        }

        /// <summary>
        /// The content factory creates a new take-over view each time the popup opens. When the
        /// popup is reopened after an error, the id and password typed before are filled back in. A
        /// successful take-over goes straight to OnLoginAfter, skipping Login.
        /// </summary>
        public void OnTakeOverButton(string id, string password)
        {
            var popupWindowView = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindowView.Initialize("データ引き継ぎ", (c) => 
            {
                var popupWindowAccountController = Instantiate(this.popupWindowAccountTakeOverPrefab).GetComponent<PopupWindowAccountTakeOverView>();
                if (!id.IsNullOrEmpty())
                {
                    popupWindowAccountController.SetId(id);
                }
                if (!password.IsNullOrEmpty())
                {
                    popupWindowAccountController.SetPassword(password);
                }
                return popupWindowAccountController.gameObject;
            });
            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) => {
                // ID
                var popupWindowAccountTakeOverController = contentChild.GetComponent<PopupWindowAccountTakeOverView>();
                var inputtedId = popupWindowAccountTakeOverController.id.text;
                var inputtedPassword = popupWindowAccountTakeOverController.password.text;
                var emptyIdText = inputtedId.IsNullOrEmpty();
                var emptyPasswordText = inputtedPassword.IsNullOrEmpty();
                Debug.Log("OnTakeOverButton Input Username: " + inputtedId);

                // Clears errors before validation so the alert lists only problems with the
                // current input.
                popupWindowAccountTakeOverController.ResetError();
                // With id "abc" and an empty password, only EmptyPassword is added. The popup
                // closes, the alert shows the error, and closing the alert reopens the popup with
                // "abc" filled in; the empty password is not set.
                if (emptyIdText || emptyPasswordText)
                {
                    if (emptyIdText)
                    {
                        popupWindowAccountTakeOverController.AddError(PopupWindowAccountTakeOverView.ErrorType.EmptyId);
                    }
                    if (emptyPasswordText)
                    {
                        popupWindowAccountTakeOverController.AddError(PopupWindowAccountTakeOverView.ErrorType.EmptyPassword);
                    }

                    controller.Dismiss();
                    GlobalMenuManager.Instance.OpenAlertPopupWindow("データ引き継ぎエラー", popupWindowAccountTakeOverController.GetError(), () => {
                        this.OnTakeOverButton(inputtedId, inputtedPassword);
                    });
                }
                else
                {
                    // On success the back-key action pushed for this popup is removed before the
                    // popup is dismissed. In this callback only the InvalidGrant failure is turned
                    // into an alert; it uses the same dismiss-then-reopen cycle as the empty-field
                    // errors.
                    accountSerivce.TakeOver(inputtedId, inputtedPassword, () =>
                    {
                        AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                        controller.Dismiss();
                        this.OnLoginAfter();

                    }, (fail) =>
                    {
                        if (fail == AccountService.AccountError.InvalidGrant)
                        {
                            popupWindowAccountTakeOverController.AddError(PopupWindowAccountTakeOverView.ErrorType.GrantError);
                            controller.Dismiss();
                            GlobalMenuManager.Instance.OpenAlertPopupWindow("データ引き継ぎエラー", popupWindowAccountTakeOverController.GetError(), () => {
                                this.OnTakeOverButton(inputtedId, inputtedPassword);
                            });
                        }
                    });
                }
            }));
            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, (controller, contentChild) =>
            {
                // Removes the back-key action pushed by SetBackKeyForPopUp and restores ApplyNext
                // so the next tap is handled again.
                AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                this.phase = TitlePhase.ApplyNext;
                controller.Dismiss();
            }));
            popupWindowView.Show(true);

            this.SetBackKeyForPopUp(popupWindowView);
        }

        /// <summary>
        /// Title and body come from index 0 and 1 of TextManager.ResourceDownloadRepair. Yes runs
        /// the resource repair, then the banner repair in its completion, then reloads the Title
        /// scene. The popup is dismissed right after the resource repair starts, without waiting
        /// for it to finish.
        /// </summary>
        public void OnRepairButton()
        {
            var popupWindowView = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindowView.Initialize(TextManager.ResourceDownloadRepair[0], TextManager.ResourceDownloadRepair[1],
                                       PopupWindowStyle.Normal);
            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, (controller, contentChild) =>
            {
                AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();

                this.resourceDownloadService.Repair(() =>
                {
                    this.bannerDownloadService.Repair(() =>
                    {
                        SceneManager.Instance.Load(SceneNames.Title);
                    });
                });

                controller.Dismiss();
            }));
            // No only removes this popup's back-key action and closes it. The phase is left as it
            // is.
            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.No, (controller, contentChild) =>
            {
                AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                controller.Dismiss();
            }));
            popupWindowView.Show(true);

            this.SetBackKeyForPopUp(popupWindowView);
        }

        /// <summary>
        /// Used to disable the take-over and repair buttons while a login is in progress. A failed
        /// login re-enables them.
        /// </summary>
        private void SetInteractTitleSubButton (bool interactable) {
            this.takeOverButton.interactable = interactable;
            this.repairButton.interactable = interactable;
        }

        /// <summary>
        /// The phase moves to FadeOut before Login or CreateAccount runs, so repeated taps while a
        /// request or popup is pending reach no case. An existing account logs in; otherwise the
        /// account creation popup opens.
        /// </summary>
        public void OnMouseDown()
        {
            switch (this.phase)
            {
                case TitlePhase.BeginAnimation:
                    break;

                case TitlePhase.ApplyNext:
                    this.phase = TitlePhase.FadeOut;

                    if (this.accountSerivce.Exists())
                    {
                        this.SetInteractTitleSubButton(false);

                        this.Login();
                    }
                    else
                    {
                        this.CreateAccount();
                    }

                    break;
            }
        }

        /// <summary>
        /// The agreement button hides this popup while the agreement window is open and shows it
        /// again when that window closes. The popup object is kept, so typed input survives.
        /// </summary>
        private void CreateAccount(){
            var popupWindowView = GlobalMenuManager.Instance.OpenPopupWindow();
            var popupWindowAccount = Instantiate(this.popupWindowAccountCreatePrefab);
            popupWindowView.Initialize("ユーザー登録", (c) => popupWindowAccount);

            var popupWindowAccountLoginController = popupWindowAccount.GetComponent<PopupWindowAccountCreateView>();
            popupWindowAccountLoginController.onAgreementButton = () =>
            {
                popupWindowView.gameObject.SetActive(false);
                GlobalMenuManager.Instance.OpenAgreementWindow(() => 
                {
                    popupWindowView.gameObject.SetActive(true);
                });
            };

            // Checks run in this order: local nickname validation, then the agreement toggle, then
            // the server request. Every error is added to the view, and this callback does not
            // dismiss the popup, so the player can correct the input. Failure codes other than the
            // four listed become the generic Error.
            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) =>
            {
                var popupWindowAccountCreateController = contentChild.GetComponent<PopupWindowAccountCreateView>();
                var nickName = popupWindowAccountCreateController.GetNickName();
                var isToggleOn = popupWindowAccountCreateController.IsToggleOn();

                popupWindowAccountCreateController.ResetError();
                var validateError = this.accountSerivce.ValidateNickname(nickName);
                if (validateError == AccountService.AccountError.None)
                {
                    if (!isToggleOn)
                    {
                        popupWindowAccountCreateController.AddError(AccountService.AccountError.NoAgreement);
                    }
                    else
                    {
                        accountSerivce.CreateAccount(nickName, () =>
                        {
                            AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                            controller.Dismiss();
                            // A new account continues through Login, the same path as a tap with
                            // an existing account.
                            this.Login();
                        }, (fail) =>
                        {
                            if (fail == AccountService.AccountError.NGWord)
                            {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.NGWord);
                            }
                            else if (fail == AccountService.AccountError.EmptyNickname)
                            {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.EmptyNickname);
                            }
                            else if (fail == AccountService.AccountError.LengthShortage)
                            {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.LengthShortage);
                            }
                            else if (fail == AccountService.AccountError.LengthOver)
                            {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.LengthOver);
                            }
                            else
                            {
                                popupWindowAccountCreateController.AddError(AccountService.AccountError.Error);
                            }
                        });
                    }
                }
                else
                {
                    popupWindowAccountCreateController.AddError(validateError);
                }
            }));
            // Removes this popup's back-key action and returns the phase to ApplyNext, so tapping
            // again reopens account creation.
            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.Cancel, (controller, contentChild) =>
            {
                AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                this.phase = TitlePhase.ApplyNext;
                controller.Dismiss();
            }));
            popupWindowView.Show(true);

            this.SetBackKeyForPopUp(popupWindowView);
        }

        /// <summary>
        /// Called after Show for each title popup. Pressing the back key dismisses the popup and
        /// restores ApplyNext, the same result as Cancel. Button handlers that close the popup call
        /// DeleteFirstBackKeyAction to remove this entry.
        /// </summary>
        private void SetBackKeyForPopUp(PopupWindowView popupWindowView)
        {
            AndroidBackKeyManager.Instance.PushBackKeyAction(() =>
            {
                this.phase = TitlePhase.ApplyNext;
                popupWindowView.Dismiss();
            });
        }

        /// <summary>
        /// Clears the registered back-key actions before the login request starts. On failure the
        /// sub buttons are re-enabled and the phase returns to ApplyNext, so the next tap tries
        /// again.
        /// </summary>
        private void Login()
        {
            AndroidBackKeyManager.Instance.ClearBackKeyActions();

            accountSerivce.Login(() =>
            {
                this.OnLoginAfter();
            }, () =>
            {
                this.SetInteractTitleSubButton(true);
                this.phase = TitlePhase.ApplyNext;
            });
        }

        /// <summary>
        /// Shared continuation for Login and a successful take-over. Both continue into the
        /// database download chain.
        /// </summary>
        private void OnLoginAfter()
        {
            this.DatabaseDownload();
        }

        /// <summary>
        /// Stops the waiting flash and plays the tap sound effect. Audio is stopped first unless
        /// the target is ResourceDownload, so the title BGM keeps playing into that scene.
        /// </summary>
        private void GoTo(SceneNames sceneName)
        {
            this.StopProgressAnimation();
            if (sceneName != SceneNames.ResourceDownload)
            {
                AudioManager.Stop();
            }

            AudioManager.PlayForSE(SEKey.TitleStartTap);
            StartCoroutine(StartFadeOut(sceneName));
        }

        /// <summary>
        /// ProcessDownload runs first. Its callback, success, loads all banners, passes them to
        /// PurgeBannerResources, and keeps only the banners that HasResource reports as missing for
        /// their id and hash. Those are downloaded as (id, hash) tuples. After the downloads,
        /// onSuccess goes straight to ResourceDownload if a download plan is already stored, and
        /// runs the version check otherwise.
        /// </summary>
        private void DatabaseDownload()
        {
            Action onSuccess = delegate 
            {
                var resourceDownloadPlan = this.resourceDownloadService.FindPlan();
                if (resourceDownloadPlan.IsDefined()) {
                    this.GoTo(SceneNames.ResourceDownload);
                } else {
                    this.CheckResourceVersion();
                }
            };

            Action success = delegate
            {
                // バナー画像ダウンロード
                var banners = this.bannerDownloadService.SelectDataAll();
                this.bannerDownloadService.PurgeBannerResources(banners);
                var notHasResourceBanners = banners.FilterNot((banner) =>
                {
                    return this.bannerDownloadService.HasResource(banner.id, banner.hash);
                });

                StartCoroutine(this.bannerDownloadService.DownloadResources(notHasResourceBanners.Map((banner) => new UniRx.Tuple<long, string>(banner.id, banner.hash)), null, null, onSuccess, true));
            };

            this.databaseDownloadService.ProcessDownload(success);
        }

        /// <summary>
        /// A plan with zero tasks means nothing needs downloading, so the chain moves on to the
        /// date check. Otherwise the plan is registered before switching scenes, so the
        /// ResourceDownload scene can find it; FindPlan above reads the stored plan the same way.
        /// </summary>
        private void CheckResourceVersion()
        {
            Action<ResourceDownloadPlan> success = (plan) =>
            {
                if (plan.tasks.Count == 0)
                {
                    this.CheckDateTransaction();
                }
                else
                {
                    this.resourceDownloadService.RegisterNewPlan(plan);
                    this.GoTo(SceneNames.ResourceDownload);
                }
            };

            this.resourceDownloadService.VersionCheck(success, this);
        }

        /// <summary>
        /// An unplayed date result sends the player to DateTalk. Otherwise the chain moves on to
        /// the quest transaction check.
        /// </summary>
        private void CheckDateTransaction()
        {
            this.dateTransactionService.CheckUnplayedResult((r) =>
            {
                this.GoTo(SceneNames.DateTalk);
            }, () =>
            {
                this.CheckQuestTransaction();
            });
        }

        /// <summary>
        /// Shows the load indicator, then handles an uncommitted quest transaction if one exists.
        /// After the tutorial, the repair payment window runs first. On success the player is asked
        /// whether to resume; on failure a dialog is shown and the scene reloads. During the
        /// tutorial the quest resumes without asking. With no transaction the chain ends at
        /// GameStart.
        /// </summary>
        private void CheckQuestTransaction()
        {
            GlobalMenuManager.Instance.ShowLoadIndicator();

            this.questTransactionService.CheckUncommitTransaction((transaction) =>
            {
                if (UserDataManager.Instance.CurrentUser.IsFinishTutorial())
                {
                    GlobalMenuManager.Instance.OpenRepairPaymentWindow(() =>
                    {
                        this.ConfirmQuestResume(transaction);
                        Debug.Log ("CheckQuestTransaction without Tutorial");
                    }, () =>
                    {
                        GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "復元処理に失敗しました。", () =>
                        {
                            SceneManager.Instance.Reload();
                        });
                    }, null);
                } else {
                    this.GoToQuest(transaction);
                    Debug.Log ("CheckQuestTransaction with Tutorial");
                }
            }, () =>
            {
                this.GoTo(SceneNames.GameStart);
            });
        }

        /// <summary>
        /// Stores the transaction under the QuestTransaction key, then loads Battle with progress.
        /// This path skips GoTo, so there is no flash, sound effect or black fade.
        /// </summary>
        private void GoToQuest(QuestTransaction questTransaction)
        {
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, questTransaction);
            SceneManager.Instance.LoadWithProgress(SceneNames.Battle);
        }

        /// <summary>
        /// Yes resumes the stored quest. No abandons the transaction and continues to GameStart
        /// once the abandon completes. This popup registers no back-key action.
        /// </summary>
        private void ConfirmQuestResume(QuestTransaction questTransaction)
        {
            var popupWindowView = GlobalMenuManager.Instance.OpenPopupWindow();
            popupWindowView.Initialize("確認", "進行途中のクエストが存在します。\n復元しますか？", PopupWindowStyle.Normal);

            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, (controller, contentChild) =>
            {
                popupWindowView.Dismiss();
                this.GoToQuest(questTransaction);
            }));

            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.No, (controller, contentChild) =>
            {
                popupWindowView.Dismiss();
                this.questTransactionService.Abandon(questTransaction, () =>
                {
                    this.GoTo(SceneNames.GameStart);
                });
            }));

            popupWindowView.Show(true);
        }

        /// <summary>
        /// The only place the phase moves from BeginAnimation to ApplyNext, reached from the
        /// take-over button tween's completion.
        /// </summary>
        void BeginningAnimationEnded()
        {
            this.phase = TitlePhase.ApplyNext;

            this.StartProgressAnimation();
        }

        /// <summary>
        /// GetComponent returns the FlashUIImage added by StartProgressAnimation, because GoTo
        /// calls this before StartFadeOut adds a second one.
        /// </summary>
        void StopProgressAnimation()
        {
            startButtonObject.GetComponent<FlashUIImage>().StopAnimation();
        }

        /// <summary>
        /// Activates the start and take-over buttons but not the repair button, then adds a
        /// FlashUIImage that flashes once per flashSecond.
        /// </summary>
        void StartProgressAnimation()
        {
            this.startButtonObject.SetActive(true);
            this.takeOverButtonObject.SetActive(true);

            var flash = startButtonObject.AddComponent<FlashUIImage>();
            flash.intervalSecond = this.flashSecond;
            flash.StartAnimation();
        }

        /// <summary>
        /// Adds a second, faster FlashUIImage, then starts loading the scene asynchronously. The
        /// predicate ignores progress and returns the captured fadeOutEnded flag, which becomes
        /// true only in the fade-out callback. With the default flashSecond of 1, the fast flash
        /// runs for 1 second, the 1-second black fade follows, and only then does the predicate
        /// report true, about 2 seconds after the tap.
        /// </summary>
        IEnumerator StartFadeOut(SceneNames nextSceneName)
        {
            var flash = startButtonObject.AddComponent<FlashUIImage>();
            flash.intervalSecond = this.flashSecond / 50f;
            flash.StartAnimation();

            bool fadeOutEnded = false;

            SceneManager.Instance.LoadAsync(nextSceneName, (progress) =>
            {
                return fadeOutEnded;
            });

            yield return new WaitForSeconds(this.flashSecond);
            GlobalMenuManager.Instance.FadeOut(1f, Color.black, () =>
            {
                fadeOutEnded = true;
            });
        }
    }
}
