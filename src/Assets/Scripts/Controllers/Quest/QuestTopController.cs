/*
 * Runs the quest selection screen. Start creates the DAOs and services, refreshes quest data if
 * needed, then Initialize restores the earlier area and quest choice from MemoryStorageManager or
 * falls back to the main area list. The screen has two modes, keyed on selectedArea: when it is
 * null it shows the area list for selectedCategory, and otherwise it shows the quest list of that
 * area at level 1, 2 or 3. Tapping a quest checks monster stock, then quest points (with an
 * optional stone recovery), then saves the choice and loads the preparation scene. Two one-second
 * coroutines, sharing lockObject, refresh the header and the area remaining times.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Tutorial.Quest1;
using Selririx.Moefan.Controllers.Tutorial.Quest2;
using Selririx.Moefan.Controllers.Common.Overlay;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.UI.PopupWindow;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Quest
{
    using Quest = Selririx.Moefan.Models.Entities.Quest;
    /// <summary>
    /// クエストトップ
    /// </summary>
    public class QuestTopController : SelririxMonoBehaviour
    {
        [SerializeField]
        public Text subTitle;

        [SerializeField]
        public Text description;

        /// <summary>
        /// Shown only while no area is selected; SetAreaListActive and SetQuestListActive always
        /// switch this and questList together, so exactly one of them is active.
        /// </summary>
        [SerializeField]
        public GameObject areaList;

        [SerializeField]
        public GameObject questList;

        [SerializeField]
        public CharacterTalkBalloonController characterTalkBalloonController;

        [SerializeField]
        public AreaCellListController areaCellListController;

        [SerializeField]
        public QuestCellListController questCellListController;

        [SerializeField]
        public ScrollRect areaCellListScrollRect;

        [SerializeField]
        public ScrollRect questCellListScrollRect;

        /// <summary>
        /// Set to specialBackgroundSprite for the Special category and cleared for Normal, in
        /// OnAreaButtonBase.
        /// </summary>
        [SerializeField]
        public Image backgroudImage;

        [SerializeField]
        public Sprite specialBackgroundSprite;

        [SerializeField]
        public Text levelText;

        [SerializeField]
        public Slider expGauge;

        [SerializeField]
        public Slider questPointGauge;

        [SerializeField]
        public Text questPointText;

        [SerializeField]
        public Text questPointRecoverTimeText;

        [SerializeField]
        public GameObject areaDescriptionObject;

        [SerializeField]
        public Text areaDescriptionText;

        /// <summary>
        /// Both banner images are enabled only for the Special category, where bannerImage gets the
        /// downloaded quest banner.
        /// </summary>
        [SerializeField]
        public Image bannerBackgroundImage;

        [SerializeField]
        public Image bannerImage;

        [SerializeField]
        public Button returnButton;

        [SerializeField]
        public Button mainAreaButton;

        [SerializeField]
        public Button specialAreaButton;

        /// <summary>
        /// Hidden by UpdateUI unless the selected area has level 2 quests; superHardQuestButton
        /// works the same way for level 3.
        /// </summary>
        [SerializeField]
        public Button normalQuestButton;

        [SerializeField]
        public Button hardQuestButton;

        [SerializeField]
        public Button superHardQuestButton;

        /// <summary>
        /// Used for the leftmost tab of each row (main area, normal quest); the other tabs use
        /// tabCenterOnSprite when selected.
        /// </summary>
        [SerializeField]
        public Sprite tabLeftOnSprite;

        [SerializeField]
        public Sprite tabCenterOnSprite;

        /// <summary>
        /// Started from Start when the user's tutorialStatus is Quest1; tutorialQuest2Controller is
        /// started for Quest2.
        /// </summary>
        [SerializeField]
        public TutorialQuest1Controller tutorialQuest1Controller;

        [SerializeField]
        public TutorialQuest2Controller tutorialQuest2Controller;

        /// <summary>
        /// Opened as an overlay by ValidateMonsterStock when the monster stock is full.
        /// </summary>
        [SerializeField]
        public GameObject overMaxMonsterStockWindowPrefab;

        private readonly string QuestTopSubTitleAreaSelect = "魔界の選択";

        private readonly string QuestTopDescriptionMainArea = "クエストにチャレンジして、魔界を冒険しましょう。";

        private readonly string QuestTopDescriptionSpecialArea = "スペシャルクエストは、期間限定の臨時クエストです。";

        /// <summary>
        /// Format string whose {0} is filled with the selected area's name in UpdateHeader.
        /// </summary>
        private readonly string QuestTopDescriptionQuestSelect = "{0}への冒険に出かけましょう！";

        private readonly string QuestTopTimeLineLable = "笑い";

        /// <summary>
        /// Receives ReturnArea when the area list is shown and ChangeArea when an area is selected.
        /// </summary>
        public QuestTopBackgroundController questTopBackgroundController;

        /// <summary>
        /// Instantiated as the body of the popup shown after quest points are recovered.
        /// </summary>
        [SerializeField]
        public GameObject questPointGetPopupWindowPrefab;

        /// <summary>
        /// Held by both UpdateHeaderUserDataDisplayCoroutine and UpdateDisplayCoroutine while each
        /// one runs its update.
        /// </summary>
        private object lockObject = new object();

        //
        // Daos
        //
        AreaDao areaDao;

        QuestDao questDao;

        ClearedQuestDao clearedQuestDao;

        UserAreaKeyDao userAreaKeyDao;

        UserUnlockAreaDao userUnlockAreaDao;

        UserMonsterDao userMonsterDao;

        ConfigurationDao configurationDao;

        AreaCategoryMessageDao areaCategoryMessageDao;

        //
        // Services
        //
        BannerDownloadService bannerDownloadService;

        UserQuestPointRecoverService userQuestPointRecoverService;

        QuestService questService;

        //
        // Data
        //

        Area selectedArea;

        /// <summary>
        /// Set when a quest cell is tapped, cleared if the quest point check fails, and saved for
        /// the next scene by GoToTeamOrganization.
        /// </summary>
        Quest selectedQuest;

        Button selectedButton;

        /// <summary>
        /// Set only in OnAreaButtonBase while no area is selected; read by UpdateHeader, by the
        /// return handler to go back to the same tab, and by UpdateDisplay to redraw.
        /// </summary>
        Area.Category selectedCategory;

        /// <summary>
        /// Both lists are replaced on every redraw, so they hold only the entries currently drawn.
        /// </summary>
        List<Area> areas;

        List<Quest> quests;

        /// <summary>
        /// The balloon's local position right after InitializeNaviko; SetDisplayNaviko treats this
        /// x as "on screen".
        /// </summary>
        Vector3 navikoDefaultPosition;

        /// <summary>
        /// Handle to UpdateDisplayCoroutine. It is non-null only while the area list timer runs,
        /// which keeps a second copy from being started.
        /// </summary>
        Coroutine runCoroutine;

        //
        // Monobehaviour
        //
        void Start()
        {
            //
            // Daos
            //
            areaDao = new AreaDao();

            questDao = new QuestDao();

            clearedQuestDao = new ClearedQuestDao();

            userAreaKeyDao = new UserAreaKeyDao();

            userMonsterDao = new UserMonsterDao();

            // Kept as a local because only questService needs it.
            var playedQuestDao = new PlayedQuestDao();

            configurationDao = new ConfigurationDao();

            userUnlockAreaDao = new UserUnlockAreaDao();

            areaCategoryMessageDao = new AreaCategoryMessageDao();

            //
            // Services
            //
            questService = new QuestService(
                areaDao: areaDao,
                questDao: questDao,
                clearedQuestDao: clearedQuestDao,
                playedQuestDao: playedQuestDao,
                userAreaKeyDao: userAreaKeyDao,
                userUnlockAreaDao: userUnlockAreaDao,
                areaCategoryMessageDao: areaCategoryMessageDao
            );

            userQuestPointRecoverService = new UserQuestPointRecoverService(
                configurationDao: configurationDao
            );

            var bannerDao = new BannerDao();
            bannerDownloadService = new BannerDownloadService(bannerDao);

            // Must run before SetTransition, because the area tab handlers call SetDisplayNaviko,
            // which compares against the position captured here.
            InitializeNaviko();

            //
            // Common
            //
            GlobalMenuManager.Instance.SetLayout(GlobalMenuManager.Layout.Quest);
            // Starts the header refresh at once; it then repeats every second for as long as Unity
            // keeps running coroutines on this component.
            StartCoroutine(UpdateHeaderUserDataDisplayCoroutine());
            // selectedArea is still null here, so the header shows the area selection subtitle.
            UpdateHeader();

            // Initialize runs only after the quest data is current: either right away, or from the
            // success callback of UpdateData. No failure handler is passed.
            if (!questService.IsUpdated())
            {
                Action onSuccess = () => { Initialize(); };
                questService.UpdateData(onSuccess: onSuccess, onFailure: null, needIndicator: true);
            }
            else
            {
                Initialize();

            }
            // Runs right after the update is requested, not from its callback.
            switch (UserDataManager.Instance.CurrentUser.tutorialStatus)
            {
                case User.TutorialStatus.Quest1:
                    tutorialQuest1Controller.StartTutorial(this);
                    break;
                case User.TutorialStatus.Quest2:
                    tutorialQuest2Controller.StartTutorial(this);
                    break;
                case User.TutorialStatus.Clear:
                    break;
                // Any tutorial status other than Quest1, Quest2 or Clear shows an error alert, and
                // its OK button loads the title scene.
                default:
                    var message = "チュートリアルデータエラー";
                    GlobalMenuManager.Instance.OpenAlertPopupWindow(
                        title: message,
                        message: message,
                        okAction: () =>
                        {
                            SceneManager.Instance.Load(SceneNames.Title);
                        }
                        );
                    break;
            }
        }

        private void Initialize()
        {
            // Created before SetTransition, because DrawAreaList and DrawQuestList call Clear on
            // these lists.
            areas = new List<Area>();
            quests = new List<Quest>();

            questTopBackgroundController.ReturnArea();

            // SetTransition chooses the tab and possibly an area, and UpdateUI then wires the
            // return button for whichever mode resulted.
            SetTransition();

            UpdateUI();
        }

        /// <summary>
        /// 魔界地図への遷移を設定
        /// </summary>
        private void SetTransition()
        {
            //
            // 保持した情報を取得
            //
            var specialQuestTransitionOption = MemoryStorageManager.Instance.PopLoad<bool>(QuestService.SpecialQuestTransition);
            // All five saved values are read with PopLoad up front, whichever branch is taken. The
            // order of precedence is the special quest flag (only when true), then a saved Area,
            // then a saved area id, and finally the main area list.
            var currentAreaOption = MemoryStorageManager.Instance.PopLoad<Area>(MemoryStorageManager.StorageKey.SelectedArea);
            var currentQuestOption = MemoryStorageManager.Instance.PopLoad<Quest>(MemoryStorageManager.StorageKey.SelectedQuest);
            var openedAreaOption = MemoryStorageManager.Instance.PopLoad<Area>(QuestService.OpenedArea);
            var selectedAreaIdOption = MemoryStorageManager.Instance.PopLoad<long>(QuestService.SelectedAreaId);

            //
            // エリア表示
            //
            if (specialQuestTransitionOption.IsDefined() && specialQuestTransitionOption.Get())
            {
                //
                // スペシャルクエストを開催中の場合は、スペシャルエリア一覧へ
                //
                OnSpecialAreaButton();
            }
            else if (currentAreaOption.IsDefined())
            {
                //
                // 途中でゲームを終了してタイトルに戻り、再起動した場合は、選択済みのエリアを表示する
                //
                var currentArea = currentAreaOption.Get();

                // The saved quest decides the difficulty tab, and a newly opened area sends the
                // user to the area list instead.
                SetCurrentArea(currentArea, currentQuestOption, openedAreaOption);
            }
            else if (selectedAreaIdOption.IsDefined())
            {
                //
                // 途中でゲームを終了してタイトルに戻り、再起動した場合は、選択済みのエリアを表示する
                //
                var areaOption = areaDao.FindById(selectedAreaIdOption.Get());

                // The saved id may not match any area in areaDao, in which case the main area list
                // is shown.
                if (areaOption.IsDefined())
                {
                    SetCurrentArea(areaOption.Get(), currentQuestOption, openedAreaOption);
                }
                else
                {
                    OnMainAreaButton();
                }
            }
            else
            {
                //
                // 魔界一覧へ
                //
                OnMainAreaButton();
            }
        }

        /// <summary>
        /// 指定したエリアの遷移先を設定
        /// </summary>
        private void SetCurrentArea(Area currentArea, Option<Quest> currentQuestOption, Option<Area> openedAreaOption)
        {
            // Any category other than Normal or Special throws InvalidOperationException.
            switch (currentArea.GetCategory())
            {
                case Area.Category.Normal:
                    SetMainAreaTransition(currentArea, currentQuestOption, openedAreaOption);
                    break;
                case Area.Category.Special:
                    SetSpecialAreaTransition(currentArea);
                    break;
                default:
                    throw new InvalidOperationException();
            }
        }

        /// <summary>
        /// 通常エリアの遷移先を設定
        /// </summary>
        private void SetMainAreaTransition(Area currentArea, Option<Quest> currentQuest, Option<Area> openedAreaOption)
        {
            //
            // 新規開放したエリアがあるか
            //
            if (openedAreaOption.IsDefined())
            {
                var openedArea = openedAreaOption.Get();

                // When an area was newly opened, the list for that area's category is shown
                // instead of reopening the saved area.
                switch (openedArea.GetCategory())
                {
                    case Area.Category.Normal:
                        OnMainAreaButton();
                        break;
                    case Area.Category.Special:
                        OnSpecialAreaButton();
                        break;
                    default:
                        throw new InvalidOperationException();
                }
            }
            else
            {
                // Must come before OnAreaCellTapBase. OnAreaButtonBase does its work only while
                // selectedArea is null, and it sets selectedCategory to Normal for the later
                // return handler.
                OnMainAreaButton();

                // Defaults to the normal tab when no quest was saved. A saved quest with level 2
                // opens the hard tab, and level 3 opens the super hard tab.
                int level = 1;
                if (currentQuest.IsDefined())
                {
                    level = currentQuest.Get().level;
                }

                switch (level)
                {
                    case 1:
                        OnAreaCellTapBase(currentArea, OnNormalQuestButton);
                        break;
                    case 2:
                        OnAreaCellTapBase(currentArea, OnHardQuestButton);
                        break;
                    case 3:
                        OnAreaCellTapBase(currentArea, OnSuperHardQuestButton);
                        break;
                    // A saved quest level outside 1 to 3 throws InvalidOperationException.
                    default:
                        throw new InvalidOperationException();
                }
            }
        }

        /// <summary>
        /// スペシャルエリアの遷移先を設定
        /// </summary>
        private void SetSpecialAreaTransition(Area currentArea)
        {
            // Special areas always reopen on the level 1 tab, whatever quest was saved.
            OnSpecialAreaButton();
            OnAreaCellTapBase(currentArea, OnNormalQuestButton);
        }

        //
        // Update
        //
        private IEnumerator UpdateHeaderUserDataDisplayCoroutine()
        {
            // Loops every second until the coroutine is stopped with its component; nothing in
            // this class stops it.
            while (true)
            {
                lock (lockObject)
                {
                    UpdateHeaderUserData();
                }
                yield return new WaitForSeconds(1);
            }
        }

        private void UpdateHeaderUserData()
        {
            var user = UserDataManager.Instance.CurrentUser;
            // Right-aligns the level to three characters; for example, level 7 becomes "  7".
            levelText.text = string.Format("{0,3}", user.currentLevel.level);

            expGauge.maxValue = 1;
            expGauge.minValue = 0;
            // The gauge stays full when NextLevel has no value, because the Each callback then
            // never runs.
            expGauge.value = 1;
            user.NextLevel.Each(l =>
            {
                // Progress within the current level. With current level exp 100, next level exp
                // 200 and user exp 150, this gives (150-100)/(200-100) = 0.5. The doubles keep the
                // division from being integer division.
                expGauge.value =
                    (float)((double)(user.exp - user.currentLevel.exp) / (double)(l.exp - user.currentLevel.exp));
            });

            questPointGauge.maxValue = user.currentLevel.maxQuestPoint;
            questPointGauge.minValue = 0;
            questPointGauge.value = user.questPoint;
            // The text shows DisplayableStaminaMax over the level maximum, while the gauge value
            // uses questPoint.
            questPointText.text = string.Format("{0,3}/{1,3}", user.DisplayableStaminaMax, user.currentLevel.maxQuestPoint);

            var nextQuestPointRecoverySecondsOption = UserDataManager.Instance.NextQuestPointRecoverySeconds;
            // The recovery timer is hidden when the manager has no next recovery time.
            if (nextQuestPointRecoverySecondsOption.IsDefined())
            {
                questPointRecoverTimeText.enabled = true;
                var nextQuestPointRecoverySeconds = nextQuestPointRecoverySecondsOption.Get();
                var timeSpan = TimeSpan.FromSeconds(nextQuestPointRecoverySeconds);
                // Only the Minutes and Seconds parts are formatted; for example, 125 seconds shows
                // "02:05".
                questPointRecoverTimeText.text = string.Format("{0:D2}:{1:D2}", timeSpan.Minutes, timeSpan.Seconds);
            }
            else
            {
                questPointRecoverTimeText.enabled = false;
            }
        }

        /// <summary>
        /// ヘッダータイトルを更新する
        /// </summary>
        private void UpdateHeader()
        {
            // With no area selected, the description depends on selectedCategory. With an area
            // selected, it names the area.
            if (selectedArea == null)
            {
                subTitle.text = QuestTopSubTitleAreaSelect;

                if (selectedCategory == Area.Category.Special)
                {
                    description.text = QuestTopDescriptionSpecialArea;
                }
                else
                {

                    description.text = QuestTopDescriptionMainArea;
                }
            }
            else
            {
                subTitle.text = selectedArea.name;
                description.text = QuestTopDescriptionQuestSelect.Formats(selectedArea.name);
            }
        }

        /// <summary>
        /// 表示UIを更新する
        /// </summary>
        private void UpdateUI()
        {
            if (selectedArea == null)
            {
                // Listeners are removed before each registration, so the return button never keeps
                // handlers from the other mode.
                returnButton.onClick.RemoveAllListeners();
                returnButton.onClick.AddListener(() =>
                {
                    AudioManager.PlayForSE(SEKey.CommonNegativeTap);
                    SceneManager.Instance.Load(SceneNames.Home);
                });
                // Pushes the same action as the return button, so the Android back key leaves to
                // Home too.
                AndroidBackKeyManager.Instance.PushBackKeyAction(returnButton.onClick.Invoke);
            }
            else
            {
                // This branch requires selectedArea to be set; TalkAreaDescriptionNaviko reads its
                // voice, timeline and description.
                TalkAreaDescriptionNaviko();

                // Both extra difficulty tabs are hidden first, then each is shown only if areas
                // quests exist at its level.
                hardQuestButton.gameObject.SetActive(false);
                superHardQuestButton.gameObject.SetActive(false);

                var hardQuests = questDao.FindByAreaIdAndLevel(selectedArea.id, 2);
                var superHardQuests = questDao.FindByAreaIdAndLevel(selectedArea.id, 3);

                if (!hardQuests.IsEmpty())
                {
                    hardQuestButton.gameObject.SetActive(true);
                }
                if (!superHardQuests.IsEmpty())
                {
                    superHardQuestButton.gameObject.SetActive(true);
                }

                // クエスト選択中の戻る
                returnButton.onClick.RemoveAllListeners();
                // The on-screen button first calls DeleteFirstBackKeyAction, then runs the same
                // handler that is pushed for the back key below.
                returnButton.onClick.AddListener(() =>
                {
                    AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
                    OnClickReturnButtonWhileSelectedArea();
                });
                AndroidBackKeyManager.Instance.PushBackKeyAction(OnClickReturnButtonWhileSelectedArea);
            }
        }

        private void OnClickReturnButtonWhileSelectedArea()
        {
            AudioManager.PlayForSE(SEKey.CommonNegativeTap);
            // Must be cleared before the tab handler runs, since OnAreaButtonBase redraws the area
            // list only while selectedArea is null.
            selectedArea = null;
            questTopBackgroundController.ReturnArea();

            // Goes back to the tab the area was chosen from; other categories only get the
            // UpdateUI below.
            switch (selectedCategory)
            {
                case Area.Category.Normal:
                    OnMainAreaButton();
                    break;
                case Area.Category.Special:
                    OnSpecialAreaButton();
                    break;
            }
            // Re-registers the return button and back key for area list mode, now that
            // selectedArea is null.
            UpdateUI();
        }

        /// <summary>
        /// エリアのリストを描画する
        /// </summary>
        /// <param name="category"></param>
        private void DrawAreaList(Area.Category category)
        {
            areas.Clear();
            // The old list is cleared and then replaced by a fresh one from FindOpenedByCategory.
            areas = FindOpenedByCategory(category);
            // The cells are added in the reverse of the order in which areaDao.Select returned
            // them.
            areas.Reverse();

            //
            // 画面遷移時にいきなりレイアウトが切り替わると表示が綺麗じゃないのでこちらで先に切り替えとく
            //
            SetAreaListActive();

            // Clears the previous cells so that switching tabs does not append to an old list.
            areaCellListController.Reset();

            foreach (var area in areas)
            {
                // Every cell routes its tap to OnAreaCellTap, which handles locked areas.
                areaCellListController.SetAreaCellList(area, cellController => OnAreaCellTap(cellController));
            }
        }

        /// <summary>
        /// クエストのリストを描画する
        /// </summary>
        /// <param name="areaId"></param>
        /// <param name="level"></param>
        private void DrawQuestList(long areaId, int level)
        {
            quests.Clear();
            // Quests for one area and difficulty level, added in reverse of the order the DAO
            // returned them.
            quests = questDao.FindByAreaIdAndLevel(areaId, level);
            quests.Reverse();

            //
            // 画面遷移時にいきなりレイアウトが切り替わると表示が綺麗じゃないのでこちらで先に切り替えとく
            //
            SetQuestListActive();

            questCellListController.Reset();

            foreach (var quest in quests)
            {
                // Every quest cell routes its tap to OnQuestCellTap.
                questCellListController.SetQuestCellList(quest, cellController => OnQuestCellTap(cellController));
            }
        }

        private void OnAreaCellTap(AreaCellController cellController)
        {
            // A locked area with no keys only shows a notice. With keys, it asks for confirmation,
            // spends one through questService.OpenArea, then refreshes the cell and opens its
            // level 1 quests.
            if (cellController.IsLocked())
            {
                int keyCount = cellController.KeyCount();
                if (keyCount == 0)
                {
                    GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "エリアを開けるための鍵がありません。");
                }
                else
                {
                    var message = string.Format("鍵を使用してエリアを開けますか？\n所持数: {0}", keyCount);
                    GlobalMenuManager.Instance.OpenConfirmPopupWindow("確認", message, () =>
                    {
                        questService.OpenArea(() =>
                        {
                            cellController.Renewal();
                            OnAreaCellTapBase(cellController.area, OnNormalQuestButton);
                        }, cellController.area.id, cellController.userAreaKey.GetOrException());
                    });
                }
            }
            else
            {
                // Unlocked areas always open on the normal difficulty tab.
                OnAreaCellTapBase(cellController.area, OnNormalQuestButton);
            }
        }

        private void OnAreaCellTapBase(Area area, Action actionButton)
        {
            // Must be set before actionButton runs, because OnQuestButtonBase draws nothing while
            // selectedArea is null.
            selectedArea = area;

            questTopBackgroundController.ChangeArea(selectedArea);

            // UpdateUI shows the available difficulty tabs and rewires the return button before
            // the quest list is drawn.
            UpdateUI();
            UpdateHeader();

            // One of the three difficulty tab handlers; it marks its tab and draws that level's
            // quest list.
            actionButton();
        }

        /// <summary>
        /// クエストをタップした時の処理
        /// </summary>
        /// <param name="cellController"></param>
        private void OnQuestCellTap(QuestCellController cellController)
        {
            // Stored before validation, because ValidateQuestPoint and GoToTeamOrganization read
            // selectedQuest rather than taking it as a parameter.
            selectedQuest = cellController.quest;

            // Checks run in order: monster stock first, then quest points. Only if both pass does
            // the screen go to team organization.
            ValidateMonsterStock(() =>
            {
                ValidateQuestPoint(() =>
                {
                    GoToTeamOrganization();
                }, () =>
                {
                    // A failed quest point check clears the selection; the monster stock path has
                    // no failure callback here.
                    selectedQuest = null;
                });
            });
        }

        /// <summary>
        /// モンスター所持保持数から、モンスター編成へ遷移可能かを判定する
        /// </summary>
        void ValidateMonsterStock(System.Action onSuccess)
        {
            // The stock counts as full when it equals the maximum; for example, 100 monsters with
            // a maximum of 100 opens the overlay.
            var currentMonsterStockCount = userMonsterDao.SelectAll().Count;
            var maxMonsterStockCount = UserDataManager.Instance.CurrentUser.maxMonsterStockCount;
            if (currentMonsterStockCount >= maxMonsterStockCount)
            {
                var overlay = GlobalMenuManager.Instance.OpenOverlay<OverMaxMonsterStockWindowController>(overMaxMonsterStockWindowPrefab);
                overlay.SetContextName("クエストに行けません");
                // Whether onSuccess is still reached after the overlay opens depends on
                // OverMaxMonsterStockWindowController.
                overlay.Open(onSuccess);
            }
            else
            {
                onSuccess();
            }
        }

        /// <summary>
        /// クエスト開催条件を満たしているかを検証する
        /// </summary>
        private void ValidateQuestPoint(System.Action onSuccess, System.Action onFailure)
        {
            var currentUser = UserDataManager.Instance.CurrentUser;

            // A quest costing more than the level's maximum points can never be afforded by
            // recovery, so it fails at once.
            if (selectedQuest.questPoint > currentUser.currentLevel.maxQuestPoint)
            {
                GlobalMenuManager.Instance.OpenDialogPopupWindow("確認", "最大魔力が足りません。\nもっとレベルをあげましょう。");
                onFailure();
                return;
            }

            // For example, with a quest costing 10, a maximum of 50 and 8 points, this offers a
            // recovery instead of failing.
            if (selectedQuest.questPoint > currentUser.questPoint)
            {
                RecoverQuestPoint(currentUser, onSuccess, onFailure);
                return;
            }

            onSuccess();
        }

        /// <summary>
        /// 魔鉱石を消費して、魔力を回復する
        /// </summary>
        private void RecoverQuestPoint(User currentUser, System.Action onSuccess, System.Action onFailure)
        {
            // GetOrException throws if no configuration is stored.
            var stone = configurationDao.LoadOrException().recoverQuestPointStone;
            var userStone = currentUser.wallet.GetTotal();
            var message = string.Format("魔力が足りません。\n魔鉱石を使って回復しますか?\n\n所持魔鉱石：{0}\n必要魔鉱石：{1}", userStone, stone);

            // This first confirmation has no cancel action, so declining leaves selectedQuest set
            // and calls neither callback.
            GlobalMenuManager.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", message, () =>
            {
                // With too few stones, the user is offered a purchase instead of a recovery, and
                // this return skips the recovery.
                if (stone > userStone)
                {
                    GlobalMenuManager.Instance.OpenConfirmPopupWindow(PopupWindowStyle.NormalWithMiddleCenter, "確認", "魔鉱石が足りません。\n購入しますか？",
                        () =>
                        {
                            // OpenPaymentWindow receives onFailure for both of its callbacks, so
                            // the quest is not started from this path.
                            GlobalMenuManager.Instance.OpenPaymentWindow(onFailure, onFailure);
                        },
                        () =>
                        {
                            onFailure();
                        });
                    return;
                }

                // The callback receives the user before and after recovery. For example, 8 points
                // recovered to 50 shows add = 42, and the quest then continues through onSuccess.
                userQuestPointRecoverService.Recover((beforeUser, afterUser) =>{
                    OpenDialogPopupWindowQuestPointRecover(
                        before: beforeUser.questPoint,
                        after: afterUser.questPoint,
                        add: afterUser.questPoint - beforeUser.questPoint,
                        callback: () =>
                        {
                            onSuccess();
                        });
                });
            });
        }

        void OpenDialogPopupWindowQuestPointRecover(int before, int after, int add, System.Action callback = null)
        {
            // The back key stays blocked until the OK action below unblocks it, so OK is the only
            // way this code closes the popup.
            AndroidBackKeyManager.Instance.BlockBackKeyAction();

            var popupWindowView = GlobalMenuManager.Instance.OpenPopupWindow();

            popupWindowView.Initialize("完了", controller =>
            {
                // The popup body is built inside the factory passed to Initialize, from
                // questPointGetPopupWindowPrefab.
                var popupWindowPrefab = Instantiate<GameObject>(questPointGetPopupWindowPrefab);

                var popupWindowQuestPointGet = popupWindowPrefab.GetComponent<PopupWindowQuestPointGet>();

                popupWindowQuestPointGet.Initialize("回復しました", before, after, add);

                return popupWindowPrefab;
            });

            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) =>
            {
                AndroidBackKeyManager.Instance.UnblockBackKeyAction();
                controller.Dismiss();

                // The callback is optional; when it is null, OK only dismisses the popup.
                if (callback != null)
                {
                    callback();
                }
            }));

            popupWindowView.Show(true);
        }

        /// <summary>
        /// チーム編成画面へ画面遷移する
        /// </summary>
        private void GoToTeamOrganization()
        {
            // These keys are popped by SetTransition when this screen loads again, which reopens
            // the same area and difficulty tab.
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedArea, selectedArea);
            MemoryStorageManager.Instance.Save(MemoryStorageManager.StorageKey.SelectedQuest, selectedQuest);
            SceneManager.Instance.Load(SceneNames.QuestPreparation);
        }

        //
        // Area
        //
        public void OnMainAreaButton()
        {
            mainAreaButton.image.overrideSprite = tabLeftOnSprite;
            specialAreaButton.image.overrideSprite = null;
            // The tab sprites are set even when OnAreaButtonBase does nothing because an area is
            // selected.
            OnAreaButtonBase(mainAreaButton, Area.Category.Normal);
        }

        public void OnSpecialAreaButton()
        {
            mainAreaButton.image.overrideSprite = null;
            specialAreaButton.image.overrideSprite = tabCenterOnSprite;
            OnAreaButtonBase(specialAreaButton, Area.Category.Special);
        }

        //
        // Quest
        //
        public void OnNormalQuestButton()
        {
            normalQuestButton.image.overrideSprite = tabLeftOnSprite;
            hardQuestButton.image.overrideSprite = null;
            superHardQuestButton.image.overrideSprite = null;
            OnQuestButtonBase(normalQuestButton, 1);
            // In Unity UI, later siblings draw on top. OnQuestButtonBase moves the chosen tab
            // last, and this moves the super hard tab to the back.
            superHardQuestButton.transform.SetAsFirstSibling();
        }

        public void OnHardQuestButton()
        {
            normalQuestButton.image.overrideSprite = null;
            hardQuestButton.image.overrideSprite = tabCenterOnSprite;
            superHardQuestButton.image.overrideSprite = null;
            // Unlike the other two tabs, the hard tab does not reorder its neighbours.
            OnQuestButtonBase(hardQuestButton, 2);
        }

        public void OnSuperHardQuestButton()
        {
            normalQuestButton.image.overrideSprite = null;
            hardQuestButton.image.overrideSprite = null;
            superHardQuestButton.image.overrideSprite = tabCenterOnSprite;
            OnQuestButtonBase(superHardQuestButton, 3);
            // Moves the normal tab behind the others, mirroring OnNormalQuestButton.
            normalQuestButton.transform.SetAsFirstSibling();
        }

        private void OnAreaButtonBase(Button Button, Area.Category category)
        {
            // A value of 1 scrolls the ScrollRect to the top.
            areaCellListScrollRect.verticalNormalizedPosition = 1;
            //
            // エリア描画
            //

            if (selectedArea == null)
            {
                // The remaining time timer runs only while the area list is visible;
                // OnQuestButtonBase stops it.
                if (this.runCoroutine == null)
                {
                    Debug.Log("----------- Start Rest Time Coroutine -----------");
                    this.runCoroutine = StartCoroutine(UpdateDisplayCoroutine());
                }

                selectedCategory = category;

                // The Normal category shows the talk balloon and the default background. Every
                // other category hides the balloon and shows the special background with the quest
                // banner.
                if (category == Area.Category.Normal)
                {
                    TalkNaviko();
                    SetDisplayNaviko(true);
                    
                    backgroudImage.overrideSprite = null;
                    bannerBackgroundImage.enabled = false;
                    bannerImage.enabled = false;
                }
                else
                {
                    SetDisplayNaviko(false);

                    backgroudImage.overrideSprite = specialBackgroundSprite;
                    bannerBackgroundImage.enabled = true;
                    bannerImage.enabled = true;

					var banner = bannerDownloadService.FindOpenedByCategory(Banner.Category.Quest);
					// GetOrException throws if the banner sprite cannot be loaded.
					bannerImage.sprite = bannerDownloadService.LoadSprite(banner.id, banner.hash).GetOrException();
                }

                DrawAreaList(category);

                selectedButton = Button;
                // Moves the chosen tab last among its siblings, so it draws on top.
                Button.transform.SetAsLastSibling();
            }

            // Runs even when an area is selected, so the header always reflects the current state.
            UpdateHeader();
        }

        List<Area> FindOpenedByCategory(Area.Category category)
        {
            var now = DateTime.Now;

            return areaDao.Select(area =>
            {
                // An area is listed if it matches the category and is either open now or has an
                // unlock that has not yet expired.
                return area.GetCategory() == category && 
                    (area.IsOpened(now) || UnlockExpiryTime(area.id).IsDefined());
            });
        }

        Option<DateTime> UnlockExpiryTime(long areaId)
        {
            // Maps every unlock record for the area to its expiry time.
            var ts = userUnlockAreaDao.SelectByAreaId(areaId)
                                      .Map(un => un.ExpiryTime());

            // No unlock records means no expiry time.
            if (ts.Count == 0)
            {
                return new None<DateTime>();
            }

            // Returns the first expiry time later than now, or None if all of them have passed.
            return ts.FindOption(t => t > DateTime.Now);
        }

        private void OnQuestButtonBase(Button button, int level)
        {
            questCellListScrollRect.verticalNormalizedPosition = 1;
            //
            // クエスト描画
            //

            if (selectedArea != null)
            {
                // The area list is about to be hidden, so its remaining time timer is stopped and
                // its handle is cleared for OnAreaButtonBase.
                if (this.runCoroutine != null)
                {
                    Debug.Log("----------- Stop Rest Time Coroutine -----------");
                    StopCoroutine(runCoroutine);
                    this.runCoroutine = null;
                }

                DrawQuestList(selectedArea.id, level);

                selectedButton = button;
                button.transform.SetAsLastSibling();
            }
        }

        /// <summary>
        /// Started by OnAreaButtonBase and stopped by OnQuestButtonBase; each tick runs under
        /// lockObject, like the header coroutine.
        /// </summary>
        IEnumerator UpdateDisplayCoroutine()
        {
            while (true)
            {
                lock (lockObject)
                {
                    UpdateDisplay();
                }
                yield return new WaitForSeconds(1);
            }
        }

        /// <summary>
        /// エリアの残り時間を更新し、必要ならエリア一覧を再描画する
        /// </summary>
        private void UpdateDisplay()
        {
            // The whole area list is redrawn whenever UpdateAreaRemainTime returns true.
            if (areaCellListController.UpdateAreaRemainTime())
            {
                DrawAreaList(selectedCategory);
            }
        }

        //
        // layout
        //
        private void SetAreaListActive()
        {
            areaList.SetActive(true);
            questList.SetActive(false);
        }
        private void SetQuestListActive()
        {
            areaList.SetActive(false);
            questList.SetActive(true);
        }

        //
        // getter
        //
        /// <summary>
        /// チュートリアルクエスト1指示：先頭エリアボタン取得
        /// </summary>
        public Button GetTutorialQuest1AreaButton()
        {
            // Throws InvalidOperationException when the area list has no cells.
            return areaCellListController.GetFirstAreaTapButtonOption().GetOrException(new InvalidOperationException("First area is not defined"));
        }

        /// <summary>
        /// チュートリアルクエスト1指示：先頭クエストボタン取得
        /// </summary>
        public Button GetTutorialQuest1QuestButton()
        {
            // Throws InvalidOperationException when the quest list has no cells.
            return questCellListController.GetFirstQuestTapButtonOption().GetOrException(new InvalidOperationException("First quest is not defined"));
        }

        /// <summary>
        /// チュートリアルクエスト2指示：最下層エリアボタン取得
        /// </summary>
        public Option<Button> GetTutorialQuest2AreaButtonOption()
        {
            // Returns the Option as is, so the caller handles an empty list.
            return areaCellListController.GetFirstAreaTapButtonOption();
        }

        /// <summary>
        /// チュートリアルクエスト2指示：最後尾クエストボタン取得
        /// </summary>
        public Button GetTutorialQuest2QuestButton()
        {
            // Takes the last quest cell and throws InvalidOperationException when there are none.
            return questCellListController.GetLastQuestTapButtonOption().GetOrException(new InvalidOperationException("Last quest is not defined"));
        }

        /// <summary>
        /// ノービックの初期化
        /// </summary>
        private void InitializeNaviko()
        {
            characterTalkBalloonController.SetCharacterEmote(1, true);
            // Captured after setting the emote; SetDisplayNaviko uses this x to tell whether the
            // balloon has been slid away.
            navikoDefaultPosition = this.characterTalkBalloonController.transform.localPosition;
        }
        /// <summary>
        /// ノービックに分野タイトルの説明を指せる
        /// </summary>
        private void TalkNaviko()
        {
            var currentUser = UserDataManager.Instance.CurrentUser;
            // Nothing is said during the tutorial. Afterwards, the voice plays only when voiceId
            // is set, but the message is shown whenever a category message exists.
            if (currentUser.IsFinishTutorial())
            {
                var areaCategoryMessageOption = areaCategoryMessageDao.Find();
                if (areaCategoryMessageOption.IsDefined())
                {
                    var areaCategoryMessage = areaCategoryMessageOption.Get();
                    if (areaCategoryMessage.voiceId != null)
                    {
                        var voice = MonsterResourceManager.Instance.ReadLineaVoice(areaCategoryMessage.voiceId);
                        AudioManager.PlayForVoice(voice);
                    }
                    characterTalkBalloonController.DisplayOn(string.Empty, areaCategoryMessage.timeline, areaCategoryMessage.message);
                }
            }
        }

        private void TalkAreaDescriptionNaviko()
        {
            // The voice needs both a voiceId and a finished tutorial, while the description text
            // is always shown.
            if (selectedArea.voiceId != null)
            {
                if (UserDataManager.Instance.CurrentUser.IsFinishTutorial())
                {
                    var voice = MonsterResourceManager.Instance.ReadLineaVoice(selectedArea.voiceId);
                    AudioManager.PlayForVoice(voice);
                }
            }
            characterTalkBalloonController.DisplayOn(string.Empty, selectedArea.timeline, selectedArea.description);
        }

        /// <summary>
        /// ノービックの表示非表示を設定する
        /// </summary>
        /// <param name="display"></param>
        public void SetDisplayNaviko(bool display)
        {
            var x = characterTalkBalloonController.transform.localPosition.x;
            // Acts as a toggle based on position. At the default x, only a hide request moves the
            // balloon. Away from it, only a show request after the tutorial moves it back; other
            // calls do nothing.
            if (this.navikoDefaultPosition.x == x)
            {
                // 画面外に移動
                if(!display)
                {
                    characterTalkBalloonController.SetSlideXPosition(-3000f);
                }
            }
            else
            {
                if(display && UserDataManager.Instance.CurrentUser.IsFinishTutorial())
                {
                    characterTalkBalloonController.SetSlideXPosition(3000f);
                }
            }
        }
    }
}
