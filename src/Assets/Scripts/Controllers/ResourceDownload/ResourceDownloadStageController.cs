/*
 * Runs the resource download screen: it reads the pending download plan and drives it through
 * ResourceDownloadService. While the plan runs, it updates a weighted progress bar, a download or
 * install counter and a randomly chosen monster card, then picks the next scene. Awake builds the
 * DAOs and services. Start leaves for the title scene when there is no plan, or when the plan has
 * no tasks (marking it finished first); otherwise it initializes the view and starts the download.
 * After success the flow checks for an unplayed date result, then for an uncommitted quest, and
 * otherwise loads GameStart. A failure shows an alert whose OK returns to the title scene.
 */
using System;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.UI;

using Selririx.Framework;
using Selririx.Moefan.Data;
using Selririx.Moefan.Data.Api;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Views.UI.PopupWindow;

namespace Selririx.Moefan.Controllers.ResourceDownload
{
    public class ResourceDownloadStageController : SelririxMonoBehaviour
    {
        public Slider slider;
        public Image monsterImage;
        public Text monsterNameText;
        public ScrollRect profileScrollRect;
        public Text profileText;
        public List<Image> rarityStars;
        public Text progressLabel;
        public Text progressText;

        private ConfigurationDao configurationDao;
        private TutorialReportStatusDao tutorialReportStatusDao;

        private ResourceDownloadService resourceDownloadService;

        private DateTransactionService dateTransactionService;
        private QuestTransactionService questTransactionService;

        private List<Monster> monsters;
        private ResourceDownloadTask.Kind currentProcessKind;
        
        /// <summary>
        /// Each DAO is created once here and shared by the services that take it. For example,
        /// dateFinishResultDao feeds both the download and date services, and configurationDao
        /// serves the quest service and Initialize.
        /// </summary>
        void Awake()
        {
            ResourceDownloadPlanDao resourceDownloadPlanDao = new ResourceDownloadPlanDao();
            AccountDao accountDao = new AccountDao();
            DateFinishResultDao dateFinishResultDao = new DateFinishResultDao();

            QuestTransactionDao questTransactionDao = new QuestTransactionDao();
            AreaDao areaDao = new AreaDao();
            QuestDao questDao = new QuestDao();
            UserMonsterDao userMonsterDao = new UserMonsterDao();
            UserPresentDao userPresentDao = new UserPresentDao();
            UserAreaKeyDao userAreaKeyDao = new UserAreaKeyDao();

            configurationDao = new ConfigurationDao();
            tutorialReportStatusDao = new TutorialReportStatusDao();

            PresentReceiveService presentReceiveService = new PresentReceiveService(userPresentDao, userMonsterDao);
            QuestStartRequestDao questStartRequestDao = new QuestStartRequestDao();

            resourceDownloadService = new ResourceDownloadService(resourceDownloadPlanDao, accountDao, dateFinishResultDao);

            dateTransactionService = new DateTransactionService(dateFinishResultDao);
            questTransactionService = new QuestTransactionService(questTransactionDao, questStartRequestDao, questDao, areaDao, userMonsterDao, userAreaKeyDao, configurationDao, presentReceiveService);
        }

        void Start()
        {
            Option<ResourceDownloadPlan> resourcePlanOption = resourceDownloadService.FindPlan();

            if (!resourcePlanOption.IsDefined())
            {
                GoTitle();
                return;
            }

            ResourceDownloadPlan resourcePlan = resourcePlanOption.Get();

            // An empty plan is marked finished with its latestVersion before leaving. This return
            // also guarantees that Initialize can read tasks[0].
            if (resourcePlan.tasks.Count == 0)
            {
                resourceDownloadService.MarkFinish(resourcePlan.latestVersion);
                GoTitle();
                return;
            }

            // The KPI tutorial track for the download start is sent only when MarkStatus returns
            // true.
            if (tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.FirstDownloadStart))
            {
                ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstDownloadStart.ToString());
            }

            Initialize(resourcePlan);
            StartDownload(resourcePlan);
        }

        /// <summary>
        /// Redraws the card with a new random pick, which can be the same monster again.
        /// </summary>
        public void ChangeMonster()
        {
            DrawMonster();
        }

        void Initialize(ResourceDownloadPlan plan)
        {
            monsters = configurationDao.LoadOrException().resourceDownloadImageMonsters;

            // Because this starts as Download, the label is rewritten only when a task of another
            // kind arrives, and a first Download task leaves the label text unchanged.
            currentProcessKind = ResourceDownloadTask.Kind.Download;
            // The bar tracks task weights, not file counts, and starts at completedWeight, so a
            // resumed plan shows its earlier progress.
            slider.maxValue = plan.totalWeight;
            slider.value = plan.completedWeight;

            DrawInstallInfomation(plan, plan.tasks[0]);
            DrawMonster();
        }

        void DrawInstallInfomation(ResourceDownloadPlan plan, ResourceDownloadTask task)
        {
            // The label changes only when the task kind switches, but the counter is rewritten on
            // every call. For example, 12 of 40 resources installed shows 12/40 during installing.
            if (currentProcessKind != task.kind)
            {
                currentProcessKind = task.kind;

                switch (currentProcessKind)
                {
                    case ResourceDownloadTask.Kind.Download:
                        progressLabel.text = "ダウンロード中";
                        break;

                    case ResourceDownloadTask.Kind.Install:
                        progressLabel.text = "インストール中";
                        break;
                }
            }

            switch (currentProcessKind)
            {
                case ResourceDownloadTask.Kind.Download:
                    progressText.text = string.Format("{0}/{1}", plan.completedDownload, plan.totalResource);
                    break;

                case ResourceDownloadTask.Kind.Install:
                    progressText.text = string.Format("{0}/{1}", plan.completedInstall, plan.totalResource);
                    break;
            }
        }

        void DrawMonster()
        {
            Monster monster = ChoiceMonsterId();

            monsterImage.sprite = LoadMonsterSprite(monster.GetBattleImageId());

            monsterNameText.text = monster.name;

            // A value of 1 is the top of a ScrollRect's vertical range, so each new profile starts
            // scrolled to the top.
            profileScrollRect.verticalNormalizedPosition = 1f;
            profileText.text = monster.description;

            // 表示星
            foreach (Image image in rarityStars)
            {
                image.enabled = false;
            }

            // All stars are hidden first and then the first rarity entries are shown, so rarity 3
            // lights stars 0 to 2 and clears any stars left by the previous monster.
            for (int i = 0; i < monster.rarity; i++)
            {
                rarityStars[i].enabled = true;
            }
        }

        Sprite LoadMonsterSprite(long id)
        {
            // The id is zero-padded to ten digits in the Resources path, so id 123 loads from the
            // folder 0000000123.
            return Resources.Load<Sprite>(string.Format("Images/ResourceDownload/{0:d10}/image_battle_dither", id));
        }

        Monster ChoiceMonsterId()
        {
            // The integer overload of Random.Range excludes its maximum, which gives an index from
            // 0 to Count - 1.
            int index = UnityEngine.Random.Range(0, monsters.Count);

            return monsters[index];
        }

        void StartDownload(ResourceDownloadPlan plan)
        {
            // On success the plan is marked finished, audio is stopped and the tutorial finish
            // status is recorded. Only then do the transaction checks start, and those can leave
            // the scene.
            Action onSuccess = () =>
            {
                resourceDownloadService.MarkFinish(plan.latestVersion);
                AudioManager.Stop(true);
                if (tutorialReportStatusDao.MarkStatus(TutorialReportStatus.ReportStatus.FirstDownloadFinish))
                {
                    ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.Tutorial, TutorialReportStatus.ReportStatus.FirstDownloadFinish.ToString());
                }
                CheckDateTransaction();
            };

            // Called for each task with the service's current plan, so the slider and counter read
            // p rather than the plan captured when the download started.
            Action<ResourceDownloadPlan, ResourceDownloadTask> onNextTask = (p, t) =>
            {
                slider.value = p.completedWeight;

                DrawInstallInfomation(p, t);
            };

            // After a failure the popup offers only OK, which dismisses it and loads the title
            // scene.
            Action onFail = () =>
            {
                PopupWindowView popupWindowView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
                popupWindowView.Initialize("通信エラー", TextManager.GetTextByRequestError(RequestError.Error), PopupWindowStyle.Alert);
                popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.OK, (controller, contentChild) =>
                {
                    popupWindowView.Dismiss();
                    GoTitle();
                }));
                popupWindowView.Show();
            };

            resourceDownloadService.ProcessDownload(onSuccess, onNextTask, onFail, plan, this);
        }

        void CheckDateTransaction()
        {
            // The first callback receives an unplayed result and goes to DateTalk. The second runs
            // when nothing is unplayed and continues to the quest check.
            dateTransactionService.CheckUnplayedResult(r =>
            {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.DateTalk);
            }, () =>
            {
                CheckQuestTransaction();
            });
        }

        void CheckQuestTransaction()
        {
            ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();

            questTransactionService.CheckUncommitTransaction(transaction =>
            {
                // Players who have finished the tutorial are asked whether to resume. Others go
                // straight back into the quest.
                if (UserDataManager.Instance.CurrentUser.IsFinishTutorial())
                {
                    ConfirmQuestResume(transaction);
                }
                else
                {
                    GoToQuest(transaction);
                }
            }, () =>
            {
                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.GameStart);
            });
        }

        private void GoToQuest(QuestTransaction questTransaction)
        {
            // The transaction is stored under the QuestTransaction key before the Battle scene
            // load starts.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.QuestTransaction, questTransaction);
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.LoadWithProgress(SceneNames.Battle);
        }

        private void ConfirmQuestResume(QuestTransaction questTransaction)
        {
            PopupWindowView popupWindowView = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();

            popupWindowView.Initialize("確認", "進行途中のクエストが存在します。\n復元しますか？", PopupWindowStyle.Normal);
            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, (controller, contentChild) =>
            {
                popupWindowView.Dismiss();
                GoToQuest(questTransaction);
            }));
            popupWindowView.AddAction(new PopupWindowAction(PopupWindowActionType.No, (controller, contentChild) =>
            {
                popupWindowView.Dismiss();
                // Declining abandons the transaction, and GameStart loads only from Abandon's
                // completion callback.
                questTransactionService.Abandon(questTransaction, () =>
                {
                    ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.GameStart);
                });
            }));
            popupWindowView.Show();
        }

        private void GoTitle()
        {
            ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
        }
    }
}
