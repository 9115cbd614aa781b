/*
 * Captures a snapshot of a running battle in a BattleSession object and stores it through a DAO,
 * so the battle can be resumed later. Intialize wires in the battle's managers and controllers. It
 * then checks whether a supplied session belongs to the current quest transaction. If it does not,
 * a fresh session is started and filled at once. UpdateBattleSession reads wave, treasure, log,
 * team, player-monster and enemy state from those collaborators and overwrites the session's
 * sections, using the private helpers to build per-monster and extra-status entries. Nothing
 * reaches storage until Save is called, so callers update first and save afterwards.
 */
namespace Selririx.Moefan.Services
{
    using Selririx.Moefan.Managers.Battle;
    using Selririx.Moefan.Models.Battle;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Controllers.Battle;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Utils;
    using Selririx.Moefan.Utils.Extensions;
    using System;
    using System.Collections.Generic;
    using UnityEngine;
    using UniRx;

    public class BattleSessionService
    {
        private MonsterActionManager monsterActionManager;
        private BattleSession battleSession;
        private DefaultBattleStateLogger defaultBattleStateLogger;
        private QuestTransaction questTransaction;
        private BattleWaveController battleWaveController;
        private PlayerTeamController playerTeamController;
        private EnemyTeamController enemyTeamController;
        private ChainSkillController chainSkillController;
        private BattleTreasureContainer battleTreasureContainer;
        private BattleSessionDao battleSessionDao;

        /// <summary>
        /// Set only by Intialize: true when the supplied session was kept as it was loaded, false
        /// when a new session was built.
        /// </summary>
        private bool canPlayBack;

        public BattleSessionService(BattleSessionDao battleSessionDao)
        {
            this.battleSessionDao = battleSessionDao;
        }

        /// <summary>
        /// Must run before the other members, because UpdateBattleSession, GetCurrentSession and
        /// Save all depend on the collaborators and session assigned here.
        /// </summary>
        public void Intialize(
            MonsterActionManager monsterActionManager,
            QuestTransaction questTransaction,
            BattleWaveController battleWaveController,
            PlayerTeamController playerTeamController,
            EnemyTeamController enemyTeamController,
            ChainSkillController chainSkillController,
            DefaultBattleStateLogger defaultBattleStateLogger,
            BattleTreasureContainer battleTreasureContainer,
            Option<BattleSession> battleSession)
        {
            // Replaces the DAO passed to the constructor, so from here on Save writes through this
            // newly created instance.
            this.battleSessionDao = new BattleSessionDao();
            this.monsterActionManager = monsterActionManager;
            this.questTransaction = questTransaction;
            this.battleWaveController = battleWaveController;
            this.playerTeamController = playerTeamController;
            this.enemyTeamController = enemyTeamController;
            this.chainSkillController = chainSkillController;
            this.defaultBattleStateLogger = defaultBattleStateLogger;
            this.battleTreasureContainer = battleTreasureContainer;

            // A supplied session is reused only when it exists and was recorded for the same quest
            // transaction id. For example, a session saved under id 10 is discarded when the
            // current transaction id is 11.
            if (battleSession.IsDefined() && battleSession.Get().questTransactionId == questTransaction.id)
            {
                this.canPlayBack = true;
                // The reused session is kept exactly as loaded, without calling
                // UpdateBattleSession, so its recorded state stays available for playback.
                this.battleSession = battleSession.Get();
            }
            else
            {
                this.canPlayBack = false;
                this.battleSession = new BattleSession();
                // A fresh session is filled from the current battle state right away, so
                // GetCurrentSession never returns an unpopulated object on this path.
                this.UpdateBattleSession();
            }
        }

        public bool CanPlayBack()
        {
            return this.canPlayBack;
        }

        public BattleSession GetCurrentSession()
        {
            return this.battleSession;
        }

        /// <summary>
        /// Persists the session as last populated. UpdateBattleSession does not save, so call it
        /// first if the stored copy should reflect the current battle.
        /// </summary>
        public void Save()
        {
            this.battleSessionDao.Save(this.battleSession);
        }

        /// <summary>
        /// Overwrites the session from the live collaborators. The state log, team session and
        /// enemy list are rebuilt as new objects on every call, so nothing from an earlier call is
        /// merged into them.
        /// </summary>
        public void UpdateBattleSession()
        {
            // This comparison must happen before wave is overwritten below. Example: a stored wave
            // of 2 with updateCount 3 and a current wave of 2 gives updateCount 4, while a current
            // wave of 3 resets it to 1.
            bool isContinued = (this.battleSession.wave == this.battleWaveController.CurrentWave);
            this.battleSession.questTransactionId = this.questTransaction.id;
            this.battleSession.wave = this.battleWaveController.CurrentWave;
            this.battleSession.updateCount = isContinued ? this.battleSession.updateCount + 1 : 1;
            // BattleResultObjects
            this.battleSession.normalTreasureCount = this.battleTreasureContainer.GetNormalTreasureCount();
            this.battleSession.rareTreasureCount = this.battleTreasureContainer.GetRareTreasureCount();
            this.battleSession.superRareTreasureCount = this.battleTreasureContainer.GetSuperRareTreasureCount();

            // BattleStateLog
            this.battleSession.battleStateLog = new BattleStateLog();
            this.battleSession.battleStateLog.maxLifePoint = this.defaultBattleStateLogger.MaxLifePoint;
            this.battleSession.battleStateLog.lifePointRemained = this.defaultBattleStateLogger.LifePointRemained;
            this.battleSession.battleStateLog.lifePointRecovered = this.defaultBattleStateLogger.LifePointRecovered;
            this.battleSession.battleStateLog.skillUsed = this.defaultBattleStateLogger.SkillUsed;
            this.battleSession.battleStateLog.maxSkillChained = this.defaultBattleStateLogger.MaxSkillChained;

            // BattlePlayerTeamSession
            var playerTeam = this.playerTeamController.GetPlayerTeam();
            this.battleSession.battlePlayerTeamSession = new BattlePlayerTeamSession();
            this.battleSession.battlePlayerTeamSession.lifePoint = playerTeam.LifePoint;
            this.battleSession.battlePlayerTeamSession.currentChain = this.chainSkillController.GetCurrentChain();
            // Looks up the progress entries for the chain-skill time limit and takes the gauge
            // speed of the first one. When there is none, restChainTime falls back to 0.
            var list = this.monsterActionManager.FindProgressByActionObjectType(ActionObjectType.ChargeSkillTimeLimit).Map((l) => l.GetCurrentGaugeSpeed().Wrap());
            this.battleSession.battlePlayerTeamSession.restChainTime = list.FirstOption().GetOrElse(0f);

            // チーム状態異常のランクが「表示しない」ものはexportしない
            var playerTeamExStatus = playerTeam.GetEnableExtraStatus().Filter((l) => l.AbilityParameter.Ability != SkillParameter.Ability.Bind);
            // Team statuses are passed with an empty ignore list, so every status that survives
            // the Bind filter is exported on the team session.
            this.battleSession.battlePlayerTeamSession.extraStatus = this.SetBattleExtraStatusSession(playerTeamExStatus, new List<ExistentExtraStatus>());

            // BattlePlayerMonsterSession
            List<UniRx.Tuple<PlayerMonsterController,int>> list2 = this.playerTeamController.GetPlayerMonsterControllers().ZipWithIndex();
            using (List<UniRx.Tuple<PlayerMonsterController,int>>.Enumerator enumerator = list2.GetEnumerator()) {
                while (enumerator.MoveNext()) {
                    var tuple = enumerator.Current;
                    int index = tuple.Item2;
                    PlayerMonsterController playerMonsterController = tuple.Item1;
                    PlayerBattleMonster monster = tuple.Item1.GetMonster();

                    BattlePlayerMonsterSession battlePlayerMonsterSession = new BattlePlayerMonsterSession();
                    // Only positions 0 to 4 map to the five slot fields. A controller at position
                    // 5 or later gets a session object that is filled but not attached to the
                    // battle session.
                    if (index == 0) {
                        this.battleSession.battlePlayerMonsterSession1 = battlePlayerMonsterSession;
                    }
                    else if (index == 1) {
                        this.battleSession.battlePlayerMonsterSession2 = battlePlayerMonsterSession;
                    }
                    else if (index == 2) {
                        this.battleSession.battlePlayerMonsterSession3 = battlePlayerMonsterSession;
                    }
                    else if (index == 3) {
                        this.battleSession.battlePlayerMonsterSession4 = battlePlayerMonsterSession;
                    }
                    else if (index == 4) {
                        this.battleSession.battlePlayerMonsterSession5 = battlePlayerMonsterSession;
                    }
                    // The slot holds the same object reference, so filling it after assignment
                    // still shows up in the battle session.
                    this.SetBattlePlayerMonsterSession(battlePlayerMonsterSession, monster);
                }
            }

            // BattleEnemyMonsterSession
            this.battleSession.battleEnemyMonsterSessions = new List<BattleEnemyMonsterSession>();
            var enemyMonsterControllers = this.enemyTeamController.GetEnemyMonsterControllers();
            // A null or empty controller list leaves battleEnemyMonsterSessions as an empty list,
            // never null.
            if (enemyMonsterControllers != null && enemyMonsterControllers.NonEmpty()) {
                enemyMonsterControllers.ForEach((l) => {
                    BattleEnemyMonsterSession battleEnemyMonsterSession = new BattleEnemyMonsterSession();
                    this.SetBattleEnemyMonsterSession(battleEnemyMonsterSession, l.GetMonster());
                    this.battleSession.battleEnemyMonsterSessions.Add(battleEnemyMonsterSession);
                });
            }
        }

        /// <summary>
        /// Finds the monster's action progress by matching Id among the progresses of the monster's
        /// action object type. If nothing matches, every field of the session keeps its default
        /// value. Only the recast values of the first three skills are recorded, and any further
        /// skills are skipped.
        /// </summary>
        private void SetBattlePlayerMonsterSession(BattlePlayerMonsterSession battlePlayerMonsterSession, PlayerBattleMonster monster)
        {
            var progresses = this.monsterActionManager.FindProgressByActionObjectType(monster.GetActionObjectType());
            progresses.FindOption(l => l.actionObject.Id() == monster.Id()).Each(l => {
                battlePlayerMonsterSession.currentSpeed = l.GetCurrentGaugeSpeed();
                battlePlayerMonsterSession.restPenartyTime = l.GetPenartyTime();
                for (int i = 0; i < monster.Skills.Count; i++) {
                    BattleSkill battleSkill = monster.Skills[i];
                    if (i == 0) {
                        battlePlayerMonsterSession.skill1Recast = battleSkill.Recast;
                    }
                    else if (i == 1) {
                        battlePlayerMonsterSession.skill2Recast = battleSkill.Recast;
                    }
                    else if (i == 2) {
                        battlePlayerMonsterSession.skill3Recast = battleSkill.Recast;
                    }
                }
                // チーム状態異常のランクが「表示しない」ものはexportしない
                var playerTeamExStatus = this.playerTeamController.GetPlayerTeam().GetEnableExtraStatus().Filter((ll) => ll.AbilityParameter.Ability != SkillParameter.Ability.Bind);
                battlePlayerMonsterSession.extraStatus = SetBattleExtraStatusSession(monster.GetEnableExtraStatus(), playerTeamExStatus);
            });

        }

        /// <summary>
        /// Unlike the player case, the progress is matched by reference to the monster object
        /// itself. With no match, the enemy session keeps its default values.
        /// </summary>
        private void SetBattleEnemyMonsterSession(BattleEnemyMonsterSession battleEnemyMonsterSession, EnemyBattleMonster monster)
        {
            var progresses = this.monsterActionManager.FindProgressByActionObjectType(monster.GetActionObjectType());
            progresses.FindOption(l => object.ReferenceEquals(l.actionObject, monster)).Each(l => {
                battleEnemyMonsterSession.priority = monster.enemyPriority;
                battleEnemyMonsterSession.lifePoint = monster.CurrentLifePoint;
                battleEnemyMonsterSession.currentSpeed = l.GetCurrentGaugeSpeed();
                battleEnemyMonsterSession.enemyTactics = monster.GetNextTactics();
                battleEnemyMonsterSession.enemyTacticsSetHistories = monster.GetEnemyTacticsSetHistories();
                battleEnemyMonsterSession.finishFirstAttack = monster.FinishFirstAttack;
                battleEnemyMonsterSession.extraStatus = SetBattleExtraStatusSession(monster.GetEnableExtraStatus(), new List<ExistentExtraStatus>());
            });
        }

        /// <summary>
        /// 状態異常リストを返す
        /// </summary>
        /// <returns>The battle extra status session.</returns>
        /// <param name="extraStatus">既存状態異常リスト</param>
        /// <param name="ignoreStatus">除外状態異常リスト</param>
        private List<BattleExtraStatusSession> SetBattleExtraStatusSession(List<ExistentExtraStatus> extraStatus, List<ExistentExtraStatus> ignoreStatus)
        {
            List<BattleExtraStatusSession> exSessions = new List<BattleExtraStatusSession>();
            extraStatus.ForEach(ex => {
                if (!ignoreStatus.Exists(l => l == ex)) {    // ついでに参照比較してよい
                    BattleExtraStatusSession battleExtraStatusSession = new BattleExtraStatusSession();
                    battleExtraStatusSession.ability = ex.AbilityParameter.Ability.ToString();
                    battleExtraStatusSession.effectCount = ex.EffectCount;
                    battleExtraStatusSession.bonus = ex.AbilityParameter.Bonus.Value;
                    battleExtraStatusSession.duration = ex.AbilityParameter.Duration;
                    battleExtraStatusSession.effectPattern = ex.AbilityParameter.EffectPattern;
                    battleExtraStatusSession.element = ex.AbilityParameter.Element.ToString();
                    battleExtraStatusSession.isDefenseThrough = ex.AbilityParameter.IsDefenseThrough;
                    battleExtraStatusSession.power = ex.AbilityParameter.Power;
                    battleExtraStatusSession.target = ex.AbilityParameter.Target.ToString();
                    exSessions.Add(battleExtraStatusSession);
                }
            });
            return exSessions;
        }
    }
}
