/*
 * Runs one battle scene from setup to leaving it. Start builds the DAOs and services. Initialize
 * loads the quest transaction, builds the player team and wires the listeners, then either replays
 * a saved battle session or sets up the current wave, and fades in. Each frame, Update does
 * nothing while the battle is paused or an effect is running, plays queued effects one at a time,
 * and otherwise reads the battle status to advance time, move to the next wave, or start clear or
 * game-over handling. The isProcessed flags record which end stage has been reached so each stage
 * runs once. A clear leads to the finish request and the result scene; a game over leads to the
 * continue or abandon popup.
 */
using UnityEngine;
using System;
using System.Collections;
using System.Collections.Generic;
using UniLinq;

using UnityEngine.UI;
using ICSharpCode.SharpZipLib.Zip;

using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Managers.Battle;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Services;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Views.Battle;
using Selririx.Moefan.Views.UI;
using Selririx.Moefan.Views;
using Selririx.Moefan.Views.UI.PopupWindow;
using Selririx.Moefan.Controllers.Tutorial;
using Selririx.Moefan.Controllers.Tutorial.Battle;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Controllers.Battle {
    public class BattleController : SelririxMonoBehaviour {
        public PlayerTeamController playerTeamController;
        public EnemyTeamController enemyTeamController;
        public BattleWaveController battleWaveController;
        public BattleGameOverWindowController battleGameOverWindowController;
        public BattleGameClearWindowController battleGameClearWindowController;
        public BattleSystemController battleSystemController;
        public GameObject battleSystemGameObject;
        public FieldController fieldController;
        public FadeAnimation battleStartFadeIn;
        public MonsterActionManager battleActionManager;
        public BattleInformationController battleInformationController;

        public GameObject foregroundGameObject;
        public GameObject mainLayerGameObject;
        public GameObject systemLayerGameObject;

        public ChainSkillController chainCountController;

        public BattleTutorialController battleTutorialController;
        
        private BattleService battleService;
        private BattleEffectControllerContainer becc;
        private PlayerMonsterTeam playerTeam;
        private EnemyMonsterTeam enemyTeam;
        /// <summary>
        /// isGamePaused stops Update entirely. canProgress only stops battle time while a skill is
        /// being chosen. The isProcessed and isPrepared flags are one-way markers for the
        /// end-of-battle stages and the scene-load predicates.
        /// </summary>
        private bool isGamePaused, canProgress, isProcessedGameClear = false, isProcessedGameOver = false, isProcessedGameResult = false, isPreparedGoingToHome = false, isPreparedGoingToResult2 = false, isCallFinishRequest = false;
        /// <summary>
        /// Player team life at the start of each wave built by ResetWave, sent with the finish
        /// request. For example, three waves add three entries; a session playback does not add one
        /// for the resumed wave.
        /// </summary>
        private List<long> waveLifePoints = new List<long>();
        private BattleTreasureContainer battleTreasureContainer;
        private QuestTransaction transaction;

        private QuestTransactionDao questTransactionDao;
        private MonsterParameterDao monsterParameterDao;
        private BattleSessionDao battleSessionDao;
        private ConfigurationDao configurationDao;

        private BattleSessionService battleSessionService;
        private QuestTransactionService questTransactionService;

        private DefaultBattleStateLogger battleStateLogger;
        private bool isBGMInitialized = false;
        
        private float disappearPartsForGameClearTime = 0.5f,          // ゲームクリア時の通常時に使われていた各パーツの非表示処理時間
                      waitGameOverEffectTime = 1.5f,                  // ゲームオーバー時のロゴ等演出表示までのウェイト
                      waitGameResultEffectTime = 0.5f,                // リザルト表示の直前に挟むウェイト
                      fadeGoingToHomeTime = 2.0f,                     // ホーム画面に戻るときのフェード時間
                      fadeGoingToResult2Time = 1.0f;                  // result2に遷移するときのフェード時間
        
        /// <summary>
        /// Unity calls this with true when the app goes to the background, so the session is saved
        /// at that point.
        /// </summary>
        public void OnApplicationPause(bool pauseStatus) {
            if (pauseStatus) {
                SaveSession();
            }
        }

        /// <summary>
        /// Services are created here because Initialize and the methods it calls use them right
        /// away.
        /// </summary>
        void Start() {
            monsterParameterDao = new MonsterParameterDao();
            questTransactionDao = new QuestTransactionDao();
            battleSessionDao = new BattleSessionDao();
            configurationDao = new ConfigurationDao();

            battleSessionService = new BattleSessionService(battleSessionDao);
            var questStartRequestDao = new QuestStartRequestDao();
            var areaDao = new AreaDao();
            var questDao = new QuestDao();
            var userMonsterDao = new UserMonsterDao();
            var userPresentDao = new UserPresentDao();
            var userAreaKeyDao = new UserAreaKeyDao();
            var presentReceiveService = new PresentReceiveService(userPresentDao, userMonsterDao);
            questTransactionService = new QuestTransactionService(questTransactionDao, questStartRequestDao, questDao, areaDao, userMonsterDao, userAreaKeyDao, configurationDao, presentReceiveService);

            // A null service marks that no wave has been built yet; ResetWave creates the service
            // on its first call and only hands over the new enemy team afterwards.
            battleService = null;

            // Paused until the fade in BattleStart ends, so Update neither plays effects nor
            // advances the battle during the fade.
            isGamePaused = true;
            isProcessedGameClear = false;
            isProcessedGameOver = false;
            isProcessedGameResult = false;
            canProgress = true;
            
            Initialize();
        }

        /// <summary>
        /// The order matters. The transaction must be set before anything reads it, and the state
        /// logger needs playerTeam.MaxLifePoint, so it comes after InitializePlayerMonsterTeam.
        /// </summary>
        void Initialize() {
            AudioManager.Stop();

            SetQuestTransaction();
            InitializePlayerMonsterTeam();
            fieldController.Initialize(transaction.area);
            // Wave count comes from the quest's wave list; the second argument is true only for
            // special-category areas.
            battleWaveController.Intialize(transaction.quest.waves.Count, transaction.area.GetCategory() == Area.Category.Special, battleTutorialController.UseBossEncounterEffect());
            battleActionManager.Initialize();
            chainCountController.Initialize(battleActionManager);

            battleTreasureContainer = new BattleTreasureContainer();
            battleStateLogger = new DefaultBattleStateLogger(playerTeam.MaxLifePoint);
            
            battleSystemController.Initialize(battleWaveController, battleTreasureContainer);
            battleSystemController.onAbandonListener += OnAbandon;
            // Pause only raises isGamePaused, which stops Update from playing effects and
            // advancing the battle.
            battleSystemController.onPauseListener += () => { isGamePaused = true; };
            // Resume registers the back-key pause action again, except once game over has been
            // processed, so the back key does not open the pause over the game-over screen.
            battleSystemController.onResumeListener += () => { 
                isGamePaused = false;
                if (!isProcessedGameOver) {
                    ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
                        battleSystemController.OnGamePause();
                    });
                }
            };
            // First back-key action for the battle. ProcessGameOver and ProcessGameClear remove
            // it, and AppearPartsForGameOver adds it back after a continue.
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
                battleSystemController.OnGamePause();
            });

            // Tapping the game-over window opens the continue popup. OnAbandon swaps this listener
            // for OnAbandonNext.
            battleGameOverWindowController.onMouseDown += OnGameOverNext;
            battleSystemController.onAutoChangeListener += OnChangeAutoMode;

            // The battle system UI object stays inactive for the whole tutorial battle.
            if (battleTutorialController.IsTutorial()) {
                battleSystemGameObject.SetActive(false);
            }

            // If the loaded session allows playback, the saved wave is restored with its saved
            // state; otherwise the current wave is built fresh with its wave-start effects.
            var battleSession = battleSessionDao.Load();
            battleSessionService.Intialize(battleActionManager, transaction, battleWaveController, playerTeamController, enemyTeamController, chainCountController, battleStateLogger, battleTreasureContainer, battleSession);
            if (battleSessionService.CanPlayBack()) {
                PlayBackBySession();
            }
            else {
                ResetWave(battleWaveController.CurrentWave, true);
            }

            // The fade runs as a coroutine, so Initialize returns while isGamePaused is still
            // true.
            StartCoroutine(BattleStart());
        }

        /// <summary>
        /// A defined tutorial battle script takes precedence; otherwise the transaction stored in
        /// memory under "QuestTransaction" is used.
        /// </summary>
        void SetQuestTransaction() {
            var result = battleTutorialController.GetTutorialBattleScript();
            if (result.IsDefined()) {
                transaction = result.Get();
            }
            else {
                transaction = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<QuestTransaction>("QuestTransaction").GetOrException(null);
            }
        }

        /// <summary>
        /// Builds a PlayerBattleMonster for each transaction monster whose parameters are found. A
        /// monster without parameters is logged and skipped, so the team can be smaller than
        /// transaction.monsters.
        /// </summary>
        void InitializePlayerMonsterTeam() {
            var playerMonsters = new List<PlayerBattleMonster>();
            var monsterParameters = monsterParameterDao.LoadOrException(null);
            transaction.monsters.ForEach(l => {
                var monsterParameter = monsterParameterDao.FindBy(l.monster);
                if (monsterParameter.IsDefined()) {
                    playerMonsters.Add(new PlayerBattleMonster(new WrappedUserMonster(l, monsterParameter.Get())));
                }
                else {
                    Debug.LogError("Monster Parameter Not Found. MonsterId[{0}, {1}, {2}, {3}]".Formats(l.monster.id, l.monster.rarity , l.monster.category, l.monster.subCategory));
                }
            });
            // The skill-selection hooks below toggle canProgress, which stops battle time while a
            // skill is being picked.
            this.playerTeam = new PlayerMonsterTeam(playerMonsters);
            playerTeamController.Initialize(playerTeam, enemyTeamController);
            playerTeamController.onSelectSkillBefore += OnSelectSkillBefore;
            playerTeamController.onSelectSkillAfter += OnSelectSkillAfter;
        }

        /// <summary>
        /// Rebuilds the saved wave instead of starting one. Unlike ResetWave, it records no wave
        /// life point, does not reset the player team and queues no wave effects; each controller
        /// takes its state from the session, and the enemies start with Encount.
        /// </summary>
        void PlayBackBySession() {
            var battleSession = battleSessionService.GetCurrentSession();
            var enemyMonsters = new List<EnemyBattleMonster>();
            
            // Session waves count from 1, so saved wave 2 reads waves[1].
            var waveIndex = battleSession.wave - 1;
            transaction.quest.waves[waveIndex].GetAppearMonsters().ForEach(l => {
                var monsterParameter = monsterParameterDao.FindBy(l.monster).Get();
                enemyMonsters.Add(new EnemyBattleMonster(l, monsterParameter));
            });
            enemyTeam = new EnemyMonsterTeam(enemyMonsters, battleWaveController);
            enemyTeamController.Initialize(enemyTeam, transaction.quest.waves[waveIndex].monsterCount, battleTreasureContainer);
            // The action manager is cleared and then filled with player monsters first, then enemy
            // monsters, the same as in ResetWave.
            battleActionManager.ResetWave();
            battleActionManager.AddActionObjects(playerTeam.GetMonsters());
            battleActionManager.AddActionObjects(enemyTeam.GetMonsters());

            becc = new BattleEffectControllerContainer(playerTeamController, enemyTeamController, fieldController, battleInformationController);
            // Treasure and wave state are applied after the service and teams exist, so the
            // controllers' ApplyBattleSession calls see a complete battle.
            battleTreasureContainer.PlayBackByBattleSession(battleSession);
            battleService = new BattleService(playerTeam, enemyTeam);
            battleService.onActionAfter += OnAttack;
            battleService.onProgress += DoProgress;
            battleWaveController.ApplyBattleSession(battleSession);
            battleStateLogger.ApplyBattleSession(battleSession);
            playerTeamController.ApplyBattleSession(battleActionManager, battleSession);
            enemyTeamController.ApplyBattleSession(battleActionManager, battleSession);
            StartCoroutine(enemyTeamController.Encount());

            StartCoroutine(PlayBGM());
        }

        /// <summary>
        /// Builds the enemy team for a 1-based wave number, re-registers all monsters with the
        /// action manager and queues the wave's opening effects. The first call creates the battle
        /// service.
        /// </summary>
        void ResetWave(int wave, bool showWaveEffect = true) {
            // Recorded before the wave starts, so each entry is the life carried into that wave.
            this.waveLifePoints.Add(playerTeam.LifePoint);
            var enemyMonsters = new List<EnemyBattleMonster>();
            
            var waveIndex = wave - 1;
            transaction.quest.waves[waveIndex].GetAppearMonsters().ForEach(l => {
                var monsterParameter = monsterParameterDao.FindBy(l.monster).Get();
                enemyMonsters.Add(new EnemyBattleMonster(l, monsterParameter));
            });
            enemyTeam = new EnemyMonsterTeam(enemyMonsters, battleWaveController);
            enemyTeamController.Initialize(enemyTeam, transaction.quest.waves[waveIndex].monsterCount, battleTreasureContainer);
            battleActionManager.ResetWave();
            battleActionManager.AddActionObjects(playerTeam.GetMonsters());
            battleActionManager.AddActionObjects(enemyTeam.GetMonsters());
            playerTeamController.ResetWave();
            chainCountController.UpdateChainCount();

            becc = new BattleEffectControllerContainer(playerTeamController, enemyTeamController, fieldController, battleInformationController);
            
            // Only the first wave creates the service and subscribes OnAttack and DoProgress once;
            // later waves reuse those subscriptions.
            if (battleService == null) {
                battleService = new BattleService(playerTeam, enemyTeam);
                battleService.onActionAfter += OnAttack;
                battleService.onProgress += DoProgress;
            }
            else {
                battleService.NextWave(enemyTeam);
            }

            // From the second wave on, the session is saved and gauges are reset between waves.
            // The first wave runs the tutorial's before-start hook instead.
            if (!battleWaveController.IsFirstWave()) {
                SaveSession();

                // 各モンスターのゲージをリセット
                OnFinishWave();
            } else {
                battleTutorialController.OnBattleStartBefore();
            }
            
            // Refreshes the session with the new wave's state so the next save records it.
            battleSessionService.UpdateBattleSession();
            
            // The last wave uses the boss encounter effect only if the tutorial allows it;
            // otherwise a normal wave-start effect is used. Each branch queues the BGM start
            // first, and each AddWaveEffect call gets its own raycast block and unblock.
            bool useBossEncounterEffect = battleTutorialController.UseBossEncounterEffect();
            if (battleWaveController.IsLastWave() && useBossEncounterEffect) {
                AddWaveEffect(EffectUtils.Exec(PlayBGM()));
                AddWaveEffect(new BossEncountEffect(battleWaveController, enemyTeamController, battleActionManager, fieldController));
            }
            else {
                AddWaveEffect(EffectUtils.Exec(PlayBGM()));
                AddWaveEffect(new WaveStartEffect(battleWaveController, playerTeam, enemyTeamController, battleActionManager));
            }
        }
		
		/// <summary>
		/// Runs the fade-in, waits its interval, then hides it and clears isGamePaused so Update
		/// starts driving the battle.
		/// </summary>
		IEnumerator BattleStart() {
            battleStartFadeIn.gameObject.SetActive(true);
            battleStartFadeIn.StartAnimation();
            yield return new WaitForSeconds(battleStartFadeIn.intervalSecond);
            battleStartFadeIn.gameObject.SetActive(false);
            battleTutorialController.OnBattleStartAfter();
			isGamePaused = false;
            Debug.Log("userwallet stone:{0}, freestone:{1}".Formats(
				ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.stone,
				ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.freeStone
			));
        }

        /// <summary>
        /// Effects take priority over battle logic. The battle state advances only once every
        /// queued effect has finished, and at most one Execute starts per frame.
        /// </summary>
        void Update() {
            if (isGamePaused) {
                return;
            }

            if (SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.IsExecuting()) {
                return;
            }

            if (SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.HasEffect()) {
                SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.Execute();
                return;
            }

            // Win covers both a cleared wave and the whole battle. For a three-wave quest, the Win
            // after waves 1 and 2 calls ResetWave with the new CurrentWave when NextWave returns
            // true. After wave 3 it calls ProcessGameClear. Once the clear effects finish, the
            // next Win frame calls ProcessGameResult, and after the result is set the battle
            // pauses.
            var battleStatus = battleService.GetBattleStatus();
            switch (battleStatus) {
                case BattleStatus.Win:
                    if (isProcessedGameResult) {
                        isGamePaused = true;
                        break;
                    }
                    else if (isProcessedGameClear) {
                        // This can run on several frames before the finish callback arrives;
                        // isCallFinishRequest stops repeat requests.
                        ProcessGameResult();
                    }
                    else if (battleWaveController.NextWave()) {
                        ResetWave(battleWaveController.CurrentWave);
                    }
                    else {
                        ProcessGameClear();
                    }
                    break;
                // The first Lose frame queues the game-over effects. Once they finish, the next
                // Lose frame pauses until a continue, where AppearPartsForGameOver clears both
                // flags.
                case BattleStatus.Lose:
                    if (isProcessedGameOver) {
                        isGamePaused = true;
                        break;
                    }
                    ProcessGameOver();
                    break;
                case BattleStatus.Progress:
                    // false while a skill is being selected, which holds battle time still.
                    if (canProgress) {
                        battleService.Progress();
                    }
                    break;
                default:
                    throw new System.ComponentModel.InvalidEnumArgumentException("Invalid Battle Status is " + battleStatus);
            }
        }

        /// <summary>
        /// Tutorial battles are never saved. The null check covers a pause callback arriving before
        /// Start has created the service.
        /// </summary>
        void SaveSession() {
            if (!battleTutorialController.IsTutorial() && battleSessionService != null) {
                battleSessionService.Save();
            }
        }

        void OnSelectSkillBefore() {
            canProgress = false;
        }

        void OnSelectSkillAfter() {
            canProgress = true;
        }

        /// <summary>
        /// Called by the battle service after each action. It queues the visual effect for the
        /// result between the tutorial hooks, updates the logged statistics and refreshes the
        /// session. Update plays the effect on later frames before time advances again.
        /// </summary>
        public void OnAttack(ActionResult battleResult) {
            battleTutorialController.OnActionBefore(battleResult);
            SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.CreateEffect(becc, battleResult);
            battleTutorialController.OnActionAfter(battleResult);
            LogSkillUsed(battleResult);
            LogLifePointRecovered(battleResult);
            battleSessionService.UpdateBattleSession();
        }

        void OnFinishWave() {
            playerTeamController.OnFinishWave();
        }

        /// <summary>
        /// Called by the battle service on each progress step. Every action the action manager
        /// reports as ready is reserved with the service. Only when none is ready does the player
        /// team controller progress, and the chain count display is refreshed in both cases.
        /// </summary>
        void DoProgress() {
            bool existAction = false;
            var actions = battleActionManager.Progress();
            actions.ForEach(a => {
                battleService.ReserveAction(a);
                existAction = true;
            });
            if (!existAction) {
                playerTeamController.Progress();
            }
            chainCountController.UpdateChainCount();
        }

        void OnChangeAutoMode(bool autoMode) {
            playerTeamController.OnChangeAutoMode(autoMode);
        }

        /// <summary>
        /// Shared by clear and game over: resets wave gauges and speed, closes every skill overlay
        /// and stops taps on player monsters.
        /// </summary>
        void ForceOriginalScreen() {
            OnFinishWave();
            battleSystemController.ResetSpeed();
            playerTeamController.GetPlayerMonsterControllers().ForEach(c => {
                c.CloseSkillOverlay();
                c.ForbidMouseDown();
            });
        }

        /// <summary>
        /// Saves first so the session holds the state at defeat, then resets the screen and queues
        /// the game-over effect. The flag makes the next Lose frame pause once the effects end. The
        /// back-key pause action is removed and the music stops.
        /// </summary>
        void ProcessGameOver() {
            SaveSession();
            ForceOriginalScreen();
            AddGameOverEffect();
            isProcessedGameOver = true;
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();

            AudioManager.Stop(true);
        }

        /// <summary>
        /// Only non-empty player actions with a skill count, one per action.
        /// </summary>
        void LogSkillUsed(ActionResult battleResult) {
            if (battleResult.IsEmpty() || !battleResult.ActionOwner.IsPlayer()) {
                return;
            }
            if (battleResult.Skill != null) {
                battleStateLogger.LogSkillUsed(1);
            }
        }

        /// <summary>
        /// Sums the recovery of every detail that has one. For example, heals of 120 and 80 in one
        /// action log 200; an action with no heals logs 0.
        /// </summary>
        void LogLifePointRecovered(ActionResult battleResult) {
            if (battleResult.IsEmpty() || !battleResult.ActionOwner.IsPlayer()) {
                return;
            }
            var recover = battleResult.ActionDetails.Filter(d => d.HasRecover()).Sum(d => d.RecoverResult.Recover);
            battleStateLogger.LogLifePointRecovered(recover);
        }

        void LogMaxChain() {
            battleStateLogger.LogSkillChained(chainCountController.GetMaxChain());
        }

        void LogCurrentLifePoint() {
            battleStateLogger.LogLifePointRemained(playerTeam.LifePoint);
        }

        /// <summary>
        /// Max chain and remaining life are logged before the result is built. isProcessedGameClear
        /// is set last, and ProcessGameResult runs on a later Update once the clear effects have
        /// played.
        /// </summary>
        void ProcessGameClear() {
            SaveSession();
            LogMaxChain();
            LogCurrentLifePoint();
            ForceOriginalScreen();
            AddGameClearEffect();
            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.DeleteFirstBackKeyAction();
            isProcessedGameClear = true;
        }

        /// <summary>
        /// Waits one frame and then stops the music; it runs as the last clear effect.
        /// </summary>
        IEnumerator StopBGM() {
            yield return null;
            AudioManager.Stop(true);
        }

        /// <summary>
        /// Sends the finish request once. The callback stores the area, the next quest and the
        /// finish result in memory for the result scene, stores opened quests only outside the
        /// tutorial, tracks the win, and then moves toward the result scene.
        /// </summary>
        void ProcessGameResult() {
            if (isCallFinishRequest) {
                return;
            }
            isCallFinishRequest = true;
            Option<BattleStateReport> battleStateReportOption = battleStateLogger.ToBattleStateReportOption();
            // The report is read with Get, so this relies on the logger returning a defined
            // option.
            BattleStateReport battleStateReport = battleStateReportOption.Get();
            Debug.Log("BattleStateReport: " + battleStateReport.ToString());
            questTransactionService.Finish(transaction, this.waveLifePoints, battleStateReport, finishResult => {
                ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.SelectedArea, transaction.area);
                ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.SelectedQuest, finishResult.afterQuest);
                ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.QuestFinishResult, finishResult);
                if (!battleTutorialController.IsTutorial()) {
                    ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(QuestService.OpenedQuest, finishResult.openedQuests);
                }

                ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.QuestWin, transaction.quest.id);

                AddGameResultEffect(finishResult);
            });
        }

        /// <summary>
        /// Runs only after the result is set. It frees memory before loading the result scene
        /// asynchronously. The predicate becomes true only when the fade-out callback sets
        /// isPreparedGoingToResult2, and the fade is started only when LoadAsync returns true.
        /// </summary>
        public void GoToResult2() {
            if (isProcessedGameResult) {
                ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.ShowLoadIndicator();
                GC.Collect();
                Resources.UnloadUnusedAssets();

                if (ApplicationSelririxMonoBehaviour<SceneManager>.Instance.LoadAsync(SceneNames.BattleResult, f => { return isPreparedGoingToResult2; })) {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(fadeGoingToHomeTime, Color.black, () => {
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.HideLoadIndicator();
                        isPreparedGoingToResult2 = true;
                    });
                }
            }
        }

        /// <summary>
        /// Builds the continue prompt with the stone cost from configuration and the user's total
        /// stones. Yes continues the quest, or leads to purchase when the service reports a
        /// continue is not possible. No tracks the loss, shows an ad placement and abandons on
        /// either of its callbacks.
        /// </summary>
        public void OnGameOverNext() {
            PopupWindowView popUpWindow = ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPopupWindow();
            int continueUseStone = configurationDao.LoadOrException(null).continueUseStone;
            string content = "諦めるとこのクエストで得たアイテムは全て失われます。\n\n魔鉱石{0}個を使い、コンティニューしますか？\n(現在の魔鉱石 {1})".Formats(continueUseStone, ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal());
            popUpWindow.Initialize("確認", content, PopupWindowStyle.Alert);
            popUpWindow.AddAction(new PopupWindowAction(PopupWindowActionType.Yes, (PopupWindowView ll, GameObject lll) => {
                var stoneCount = ApplicationSelririxMonoBehaviour<UserDataManager>.Instance.CurrentUser.wallet.GetTotal();
                if (questTransactionService.CanContinue()) {
                    // On success the returned transaction replaces the current one, the team is
                    // revived, and the session is refreshed and saved before the battle parts are
                    // shown again.
                    questTransactionService.Continue(transaction, t => {
                        transaction = t;
                        playerTeamController.OnContinue();
                        battleSessionService.UpdateBattleSession();
                        SaveSession();
                        StartCoroutine(AppearPartsForGameOver());
                        popUpWindow.Dismiss();
                    });
                }
                else {
                    // A purchase that succeeds or is cancelled reopens this popup, so the player
                    // is asked again. A failed purchase loads the title scene. Declining the
                    // purchase also reopens the popup.
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenConfirmPopupWindow("確認", "魔鉱石が足りません。購入しますか？", () => {
                        popUpWindow.Dismiss();
                        // ショップを開く
                        ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.OpenPaymentWindow(
                            () => {
                                // 購入処理成功
                                OnGameOverNext();
                            },
                            () => {
                                // 購入処理失敗
                                ApplicationSelririxMonoBehaviour<SceneManager>.Instance.Load(SceneNames.Title);
                            },
                            () => {
                                // 購入処理キャンセル
                                OnGameOverNext();
                            }
                        );
                    }, () => {
                        OnGameOverNext();
                        popUpWindow.Dismiss();
                    }, false);
                }
            }));
            popUpWindow.AddAction(new PopupWindowAction(PopupWindowActionType.No, (PopupWindowView ll, GameObject lll) => {
                popUpWindow.Dismiss();
                ApplicationSelririxMonoBehaviour<KPIManager>.Instance.SetCustomTrack(KPIManager.TrackTarget.QuestLose, transaction.quest.id);
                ApplicationSelririxMonoBehaviour<TapjoyPlacementManager>.Instance.ShowPlacement(TapjoyPlacementManager.PlacementNames.BattleLose, () => {
                    DoAbandonRequest();
                }, () => {
                    DoAbandonRequest();
                }, true);
            }));
            popUpWindow.Show(true);
        }

        /// <summary>
        /// Abandons the quest on the server and goes home once it answers.
        /// </summary>
        void DoAbandonRequest() {
            questTransactionService.Abandon(transaction, () => {
                GoToHome();
            });
        }

        /// <summary>
        /// Only leaves during game over. The home scene load waits on isPreparedGoingToHome, which
        /// the 1.5 second fade-out callback sets.
        /// </summary>
        public void GoToHome() {
            if (isProcessedGameOver) {
                if (ApplicationSelririxMonoBehaviour<SceneManager>.Instance.LoadAsync(SceneNames.Home, f => { return isPreparedGoingToHome; })) {
                    ApplicationSelririxMonoBehaviour<GlobalMenuManager>.Instance.FadeOut(1.5f, Color.black, () => {
                        isPreparedGoingToHome = true;
                    });
                }
            }
        }

        void OnAbandon() {
            // こっそり、OnGameOverNextのリスナーを消しておく
            battleGameOverWindowController.onMouseDown -= OnGameOverNext;
            // After this swap, tapping the game-over window abandons right away instead of
            // offering a continue.
            battleGameOverWindowController.onMouseDown += OnAbandonNext;
            // Pending effects are destroyed and speed reset before ProcessGameOver, so the
            // game-over sequence starts from a clean effect queue.
            playerTeam.OnAbandon();
            SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.DestoryEffect();
            battleSystemController.ResetSpeed();
            ProcessGameOver();
        }

        /// <summary>
        /// Sets both flags so Update stays idle and GoToHome's game-over check passes, then
        /// abandons and goes home.
        /// </summary>
        void OnAbandonNext() {
            isProcessedGameOver = true;
            isGamePaused = true;
            AudioManager.Stop();
            questTransactionService.Abandon(transaction, () => {
                GoToHome();
            });
        }

        #region Effect Group
        /// <summary>
        /// Setting this flag makes Update pause on the next Win frame and lets GoToResult2 proceed.
        /// </summary>
        void AddGameResultEffect(QuestFinishResult questFinishResult) {
            isProcessedGameResult = true;

            GoToResult2();
        }

        /// <summary>
        /// Wraps a wave effect so that raycasts are blocked and skill overlays closed while it
        /// plays, then unblocked at the end.
        /// </summary>
        void AddWaveEffect(Effect mainWaveEffect) {
            var effectManager = SceneSelririxMonoBehaviour<BattleEffectManager>.Instance;
            var effects = new List<Effect>();
            effects.Add(new CallbackEffect(() => battleSystemController.BlockRaycast()));
            effects.Add(new CallbackEffect(() => playerTeamController.CloseSkillOverlay()));
            effects.Add(mainWaveEffect);
            effects.Add(new CallbackEffect(() => battleSystemController.UnblockRaycast()));
            effectManager.AddEffect(new SequentialEffect(effects));
        }

        /// <summary>
        /// Waits 1.5 seconds, then hides the battle parts and shows the game-over logo, in that
        /// order.
        /// </summary>
        void AddGameOverEffect() {
            SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.AddEffect(EffectUtils.Seq(
                EffectUtils.Wait(waitGameOverEffectTime),
                EffectUtils.Exec(DisappearPartsForGameOver()),
                EffectUtils.Exec(battleGameOverWindowController.AppearLogo())));
        }

        /// <summary>
        /// Queues the clear sequence: wipe, window start, a one-second wait, window end, then a
        /// music stop.
        /// </summary>
        void AddGameClearEffect() {
            // クリア演出
            battleTutorialController.OnStartClearEffect();

            var effects = new List<Effect>();
            effects.Add(new BattleGameClearWindowStartEffect(battleGameClearWindowController));

            var effectManager = SceneSelririxMonoBehaviour<BattleEffectManager>.Instance;
            effectManager.AddEffects(
                new List<Effect> {
                    new BattleGameClearWipeEffect(this),
                    new ParallelEffect(effects),
                    new Wait1SecondEffect(),
                    new BattleGameClearWindowEndEffect(battleGameClearWindowController),
                    EffectUtils.Exec(StopBGM())
                });

            battleTutorialController.OnFinishedClearEffect();
        }
        #endregion

        #region Battle Related
        /// <summary>
        /// Steps each coroutine with MoveNext and yields its Current, so the parts appear one after
        /// another instead of at once. Afterwards taps, the chain display, the music and the
        /// back-key pause come back, and clearing both flags lets Update resume the battle.
        /// </summary>
        public IEnumerator AppearPartsForGameOver() {
            var coroutines = new List<IEnumerator> {
                battleSystemController.Appear(),
                battleWaveController.Appear(),
                enemyTeamController.Appear(),
                playerTeamController.GetPlayerInformationsController().Appear(),
                playerTeamController.Appear(),
                battleGameOverWindowController.DisppearLogo()
            };
            foreach (var coroutine in coroutines) {
                while (coroutine.MoveNext()) {
                    yield return coroutine.Current;
                }
            }
            playerTeamController.GetPlayerMonsterControllers().ForEach(c => c.EnableMouseDown());
            chainCountController.Show();
            PlayBattleBGM();
            enemyTeamController.GetEnemyMonsterControllers().ForEach(l => l.Appear());

            ApplicationSelririxMonoBehaviour<AndroidBackKeyManager>.Instance.PushBackKeyAction(() => {
                battleSystemController.OnGamePause();
            });

            isProcessedGameOver = false;
            isGamePaused = false;
        }

        /// <summary>
        /// Destroys pending effects and hides the battle parts at once, then yields a single frame.
        /// </summary>
        public IEnumerator DisappearPartsForGameOver() {
            SceneSelririxMonoBehaviour<BattleEffectManager>.Instance.DestoryEffect();
            battleWaveController.SetWaveDisplayFlagActive(false, Color.white);
            battleSystemController.Disable();
            battleWaveController.GetBossLifeGauge().FadeOut();
            chainCountController.Hide();
            battleWaveController.gameObject.SetActive(false);
            enemyTeamController.Disappear();
            enemyTeamController.gameObject.SetActive(false);
            playerTeamController.GetPlayerInformationsController().Disappear();
            playerTeamController.GetPlayerInformationsController().gameObject.SetActive(false);
            playerTeamController.GetPlayerMonsterControllers().ForEach(c => {
                c.ForbidMouseDown();
                c.CloseSkillOverlay();
            });
            yield return null;
        }

        /// <summary>
        /// Starts the UI and boss gauge fade-outs first and waits 0.5 seconds before hiding the
        /// remaining parts and disabling taps.
        /// </summary>
        public IEnumerator DisappearPartsForGameClear() {
            battleWaveController.SetWaveDisplayFlagActive(false, Color.white);
            battleSystemController.Disappear();
            battleWaveController.GetBossLifeGauge().FadeOut();
            yield return new WaitForSeconds(disappearPartsForGameClearTime);

            chainCountController.Hide();
            battleWaveController.gameObject.SetActive(false);
            enemyTeamController.Disappear();
            enemyTeamController.gameObject.SetActive(false);
            playerTeamController.GetPlayerInformationsController().Disappear();
            playerTeamController.GetPlayerInformationsController().gameObject.SetActive(false);
            playerTeamController.GetPlayerMonsterControllers().ForEach(c => {
                c.ForbidMouseDown();
                c.CloseSkillOverlay();
            });
        }
        
        /// <summary>
        /// The first call always starts battle music. Later calls start it again only when nothing
        /// is playing, so music already running is kept.
        /// </summary>
        IEnumerator PlayBGM() {
            if (AudioManager.IsPlaying() && isBGMInitialized) {
                yield return null;
            }
            else {
                isBGMInitialized = true;
                PlayBattleBGM();
                yield return null;
            }
        }

        /// <summary>
        /// Picks one of four intro and loop pairs: boss or normal by whether this is the last wave,
        /// and a second set for special-category areas.
        /// </summary>
        void PlayBattleBGM() {
            if (battleWaveController.IsLastWave()) {
                var clips = transaction.area.GetCategory() != Area.Category.Special ? ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadBGM(BGMResourceKey.BattleBoss1_Intro, BGMResourceKey.BattleBoss1_Loop) : ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadBGM(BGMResourceKey.BattleBoss2_Intro, BGMResourceKey.BattleBoss2_Loop);
                AudioManager.PlayForBGMWithIntro(clips.Item1, clips.Item2);
            }
            else {
                var clips = transaction.area.GetCategory() != Area.Category.Special ? ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadBGM(BGMResourceKey.BattleMob1_Intro, BGMResourceKey.BattleMob1_Loop) : ApplicationSelririxMonoBehaviour<AudioResourceManager>.Instance.ReadBGM(BGMResourceKey.BattleMob2_Intro, BGMResourceKey.BattleMob2_Loop);
                AudioManager.PlayForBGMWithIntro(clips.Item1, clips.Item2);
            }
        }

        #endregion
    }
}
