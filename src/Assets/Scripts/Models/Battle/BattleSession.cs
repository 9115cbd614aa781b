using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle {
    /// <summary>
    /// インメモリに保持するバトルのセッション
    /// </summary>
    public class BattleSession {
        /// <summary>
        /// クエストのトランザクションID
        /// </summary>
        public long questTransactionId;

        /// <summary>
        /// どの戦が終了しているのか
        /// </summary>
        public int wave;

        /// <summary>
        /// いくつのアップデートが終了しているのか
        /// </summary>
        public int updateCount;

        /// <summary>
        /// 通常トレジャー獲得数
        /// </summary>
        public int normalTreasureCount;

        /// <summary>
        /// レアトレジャー獲得数
        /// </summary>
        public int rareTreasureCount;

        /// <summary>
        /// 超レアトレジャー獲得数
        /// </summary>
        public int superRareTreasureCount;

        /// <summary>
        /// This class declares no constructor, so this and the other reference fields below stay
        /// null until a caller assigns them.
        /// </summary>
        public BattleStateLog battleStateLog;

        /// <summary>
        /// Unlike BattleMonsterParameter.Resist, this list is not created here, so it must be
        /// assigned before entries are added or read.
        /// </summary>
        public List<BattleEnemyMonsterSession> battleEnemyMonsterSessions;

        /// <summary>
        /// Player monsters are held in five separate fields rather than a list, so code that walks
        /// the team has to name each slot. Adding or removing a slot means updating every such
        /// place. A slot no caller has assigned stays null.
        /// </summary>
        public BattlePlayerMonsterSession battlePlayerMonsterSession1;
        public BattlePlayerMonsterSession battlePlayerMonsterSession2;
        public BattlePlayerMonsterSession battlePlayerMonsterSession3;
        public BattlePlayerMonsterSession battlePlayerMonsterSession4;
        public BattlePlayerMonsterSession battlePlayerMonsterSession5;
        
        /// <summary>
        /// Team-wide state, such as remaining life, current chain and resistance buffs, lives here
        /// rather than in the five per-monster sessions above. Its extraStatus list is separate
        /// from each monster's own extraStatus list.
        /// </summary>
        public BattlePlayerTeamSession battlePlayerTeamSession;
    }

    /// <summary>
    /// インメモリに保持するプレイヤーチームのセッション
    /// </summary>
    public class BattlePlayerTeamSession {
        /// <summary>
        /// プレイヤーチームの残りLF
        /// </summary>
        public long lifePoint;

        /// <summary>
        /// プレイヤーチームの現在チェイン数
        /// </summary>
        public int currentChain;

        /// <summary>
        /// プレイヤーチームの現在チェイン時間
        /// </summary>
        public float restChainTime;

        /// <summary>
        /// 耐性バフ状態
        /// </summary>
        public List<BattleExtraStatusSession> extraStatus;
    }

    /// <summary>
    /// インメモリに保持するバトルの状態ログ
    /// </summary>
    public class BattleStateLog {
        /// <summary>
        /// 戦で使われた最大LP
        /// </summary>
        public long maxLifePoint;

        /// <summary>
        /// 戦での残りLP
        /// </summary>
        public long lifePointRemained;

        /// <summary>
        /// 戦で取得したLP
        /// </summary>
        public long lifePointRecovered;

        /// <summary>
        /// 戦で使われたSP
        /// </summary>
        public long skillUsed;

        /// <summary>
        /// 最大チェイン数
        /// </summary>
        public int maxSkillChained;
    }

    /// <summary>
    /// インメモリに保持するプレイヤーモンスターのセッション
    /// </summary>
    public class BattlePlayerMonsterSession {
        /// <summary>
        /// 現在のスピードゲージ
        /// </summary>
        public float currentSpeed;

        /// <summary>
        /// 現在のペナルティ時間
        /// </summary>
        public float restPenartyTime;

        /// <summary>
        /// モンスターの状態リスト
        /// </summary>
        public List<BattleExtraStatusSession> extraStatus;

        /// <summary>
        /// スキル１の残りリキャストターン
        /// </summary>
        public int skill1Recast;
        
        /// <summary>
        /// スキル２の残りリキャストターン
        /// </summary>
        public int skill2Recast;

        /// <summary>
        /// スキル３の残りリキャストターン
        /// </summary>
        public int skill3Recast;
    }

    /// <summary>
    /// インメモリに保持する敵モンスターのセッション
    /// </summary>
    public class BattleEnemyMonsterSession {
        /// <summary>
        /// 敵POP優先度
        /// </summary>
        public long priority;

        /// <summary>
        /// 敵の残りLP
        /// </summary>
        public long lifePoint;

        /// <summary>
        /// 敵の現在スピードゲージ
        /// </summary>
        public float currentSpeed;

        /// <summary>
        /// 敵モンスターの状態リスト
        /// </summary>
        public List<BattleExtraStatusSession> extraStatus;

        /// <summary>
        /// 敵の戦術
        /// </summary>
        public EnemyTactics enemyTactics;

        /// <summary>
        /// 初回ターンが終了しているか？
        /// </summary>
        public bool finishFirstAttack;

        /// <summary>
        /// 敵戦術の変更ログ
        /// </summary>
        public List<EnemyTacticsSetHistory> enemyTacticsSetHistories;
    }

    /// <summary>
    /// インメモリに保持する状態異常セッション
    /// </summary>
    public class BattleExtraStatusSession {
        /// <summary>
        /// アビリティ種別
        /// </summary>
        public string ability;

        /// <summary>
        /// ターゲット種別
        /// </summary>
        public string target;

        /// <summary>
        /// 効果ターン
        /// </summary>
        public int effectCount;

        /// <summary>
        /// 属性
        /// </summary>
        public string element;

        /// <summary>
        /// 暗黒等の効果時間
        /// </summary>
        public int duration;

        /// <summary>
        /// 効果力
        /// </summary>
        public int power;

        /// <summary>
        /// エフェクトパターン名
        /// </summary>
        public string effectPattern;

        /// <summary>
        /// 防御力無視するかどうか
        /// </summary>
        public bool isDefenseThrough;

        /// <summary>
        /// ボーナス
        /// </summary>
        public int bonus;
    }
}
