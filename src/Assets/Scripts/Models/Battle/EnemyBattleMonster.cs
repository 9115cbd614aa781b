/*
 * Represents an enemy monster in battle, built from quest monster data, with its decisions
 * delegated to an EnemyBehaviourController created from the quest's strategies. Action asks the
 * controller for the next action, IsWarn and GetNextTactics look at the upcoming tactics, and
 * tactics histories can be read and restored through the controller. IsQuick and the
 * FinishFirstAttack property share one first-attack flag, so a strategy's first attack makes the
 * monster quick only until the flag is set. Other enemy rules: silence raises onDisturbAccepted,
 * critical and element bonuses are turned off, and drops come from the quest monster.
 */
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Battle.Ability;
using Selririx.Moefan.Models.Battle.Status;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using JsonFx.Json;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle
{
    /// <summary>
    /// 敵戦闘に出るモンスター情報
    /// </summary>
    public class EnemyBattleMonster : BattleMonster
    {
        /// <summary>
        /// Suffix that GetName appends to the monster name; null or empty leaves the bare name.
        /// </summary>
        public string enemyIndex;
        public int enemyPriority;
        public bool isBossEnemy;
        public bool isBossOption;
        private EnemyBehaviourController enemyBehaviourController;
        private bool finishFirstAttack = false;
        QuestMonster questMonster;
        EnemyMonsterTeam enemyMonsterTeam;

        public event System.Action<ActionProgressObject> onRestart = (_) => { };
        public event System.Action onDisturbAccepted = () => { };

        /// <summary>
        /// The base class gets a WrappedUserMonster built from the quest monster and
        /// monsterParameter.
        /// </summary>
        public EnemyBattleMonster(QuestMonster questMonster, MonsterParameter monsterParameter) : base(new WrappedUserMonster(questMonster.monster, monsterParameter))
        {
            this.questMonster = questMonster;
            this.enemyPriority = questMonster.priority;
            // The strategies receive this monster, and the controller's constructor then calls
            // UpdateTacticsSet once on them.
            EnemyStrategy enemyStrategy = EnemyStrategies.CreateEnemyStrategies(this, this.questMonster.strategies);
            this.enemyBehaviourController = new EnemyBehaviourController(enemyStrategy);
        }

        public void SetEnemyMonsterTeam(EnemyMonsterTeam enemyMonsterTeam) 
        {
            this.enemyMonsterTeam = enemyMonsterTeam;
        }

        public void SetOtherMonsters(List<EnemyBattleMonster> monsters)
        {
            // Excludes this monster by reference, so the controller gets only the other monsters
            // in the list.
            List<EnemyBattleMonster> other_monsters = monsters.Filter(e => e != this);
            this.enemyBehaviourController.SetOtherMonsters(other_monsters);
        }

        public EnemyTactics GetNextTactics() 
        {
            return this.enemyBehaviourController.GetNextTactics();
        }

        public List<EnemyTacticsSetHistory> GetEnemyTacticsSetHistories() 
        {
            return this.enemyBehaviourController.GetEnemyTacticsSetHistories();
        }

        public void SetEnemyTacticsSetHistories(List<EnemyTacticsSetHistory> enemyTacticsSetHistories) 
        {
            this.enemyBehaviourController.SetEnemyTacticsSetHistories(enemyTacticsSetHistories);
        }

        public void SetNextTactics(EnemyTactics tactics) 
        {
            this.enemyBehaviourController.SetNextTactics(tactics);
        }

        public bool FinishFirstAttack {
            get {
                return finishFirstAttack;
            }
            // Setting true also informs the strategy, while setting false only clears the local
            // flag.
            set {
                finishFirstAttack = value;
                if (finishFirstAttack) {
                    this.enemyBehaviourController.SetFinishFirstAttack();
                }
            }
        }

        public override bool IsQuick()
        {
            bool useFirstAttack = this.enemyBehaviourController.UseFirstAttack();
            // Sets the field directly rather than the property, so the strategy's
            // SetFinishFirstAttack is not called here; later calls return false until the flag is
            // cleared.
            if (useFirstAttack && !this.finishFirstAttack) 
            {
                this.finishFirstAttack = true;
                return true;
            }
            return false;
        }

        public override List<ExtraStatusAcceptable> Accept(ExistentExtraStatus extraStatus)
        {
            if (extraStatus.ExtraStatus is SilenceStatus)
            {
                // Raised for a silence status before the base Accept runs; every status is passed
                // on to the base either way.
                this.onDisturbAccepted();
            }
            return base.Accept(extraStatus);
        }

        public bool IsSilenceStatus() {
            return this.GetEnableExtraStatus().Exists(e => e.ExtraStatus is SilenceStatus);
        }

        public override bool IsPlayer()
        {
            return false;
        }

        public override bool IsEnemy() 
        {
            return true;
        }

        public override string GetName()
        {
            if (this.enemyIndex.IsNullOrEmpty())
            {
                return this.Param.Monster.name;
            }
            return "{0}{1}".Formats(this.Param.Monster.name, this.enemyIndex);
        }

        public override BattleMonsterAction Action()
        {
            if (!this.IsAlive())
            {
                // A dead monster returns null rather than an empty action, so callers must check
                // for null.
                return null;
            }
            BattleMonsterAction battleMonsterAction = this.enemyBehaviourController.Progress(this);

            return battleMonsterAction;

        }

        public override BattleMonsterParameter GetParameter()
        {
            return base.GetParameter();
        }

        public override RecoverResult ReceiveRecover(BattleObject target, RecoverPower recoverPower)
        {
            int recovered = 0;
            // Each amount is added to life and to the total, so amounts 30 and 20 add 50 life and
            // report 50, with this monster as the only recovered target.
            foreach (int hp in recoverPower.GetRecoverPower()) 
            {
                AddLifePoint(hp);
                recovered += hp;
            }
            return new RecoverResult(recovered, new List<BattleMonster> {this});
        }

        protected override void OnSkillAfter(ActionResult actionResult)
        {
            // Extra statuses advance before the base after-skill handling runs.
            this.ProgressExtraStatus();

            base.OnSkillAfter(actionResult);
        }

        public bool IsWarn()
        {
            // Warns only when the next tactics is flagged and the monster is neither silenced nor
            // stunned.
            return !IsSilenceStatus() && !IsStun() && this.enemyBehaviourController.IsNextWarn();
        }

        public override void OnRestart(ActionProgressObject obj) 
        {
            this.onRestart(obj);
        }

        public override bool HasCritical() {
            return false;
        }

        public override bool HasElementBonus() {
            return false;
        }

        /// <summary>
        /// モンスターのドロップ情報を取得する
        /// </summary>
        /// <returns></returns>
        public Option<QuestMonsterDrop> GetDrop() {
            // A null drop becomes None, so callers need not check for null.
            if (this.questMonster.drop == null) return new None<QuestMonsterDrop>();
            return new Some<QuestMonsterDrop>(this.questMonster.drop);
        }

        public override Option<BattleObject> GetTeam() {
            // SetEnemyMonsterTeam must be called first; otherwise this returns Some holding null.
            return new Some<BattleObject>(enemyMonsterTeam);
        }

        /// <summary>
        /// サーバーへのスキル使用情報の詳細送信判定
        /// </summary>
        public override bool UseSkillValidate() { return false; }

        /// <summary>
        /// 通常攻撃エフェクトのattachment path
        /// </summary>
        public override string GetNormalAttackEffectPattern()
        {
            return "attack_effect_enemy";
        }
    }
}
