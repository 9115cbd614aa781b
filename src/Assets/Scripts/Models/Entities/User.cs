/*
 * Holds a player's account state: identity, levels, currencies, points, tutorial progress and
 * point recovery timers. Computed properties wrap the nullable next level in an Option and derive
 * the seconds until the next single point recovers. They also cap gold and questPoint at
 * GlobalSetting limits for display.
 */
using System;
using Selririx.Moefan.Utils.Extensions;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Models.Entities
{
    public class User
    {
        public enum TutorialStatus
        {
            Story1,
            Battle1,
            Date1,
            Home1,

            Quest1,
            Battle2,
            BattleResult1,
            Quest2,

            TeamOrganization1,
            Battle3,
            Home2,
            Gacha1,

            Gacha1Result,
            MonsterList1,
            MonsterList2,

            /// <summary>
            /// Clear is set to 99, apart from the steps numbered 0 to 14, and is the only value
            /// IsFinishTutorial accepts.
            /// </summary>
            Clear = 99,
        }

        public long id;
        public string aliasId;
        public string nickname;
        public UserLevel currentLevel;
        public UserLevel nextLevel;
        public long exp;
        public long gold;
        public long gachaPoint;
        public int questPoint;
        public int datePoint;
        public int maxMonsterStockCount;
        public UserWallet wallet;
        /// <summary>リーダーをしている user_monster id </summary>
        public long leaderUserMonsterId;
        /// <summary>睦み点所有回復残り時間（秒）。全て回復するまで</summary>
        public long questPointRecoverySeconds;
        /// <summary>デート点所有回復残り時間（秒）。全て回復するまで</summary>
        public long datePointRecoverySeconds;
        /// <summary>睦み点1テンポ回復残り時間（秒）</summary>
        public long oneQuestPointRecoverySeconds;
        /// <summary>デート点1テンポ回復残り時間（秒）</summary>
        public long oneDatePointRecoverySeconds;
        /// <summary>チュートリアルステータス</summary>
        public TutorialStatus tutorialStatus;

        /// <summary>次のレベル情報。取得できない場合はNone </summary>
        public Option<UserLevel> NextLevel
        {
            get { return nextLevel == null ? (Option<UserLevel>)new None<UserLevel>() : new Some<UserLevel>(nextLevel); }
        }

        /// <summary>睦み点回復までの秒数 </summary>
        public long NextQuestPointRecoverySeconds
        {
            get
            {
                // The full-recovery time modulo one step gives the wait for the next point: 700
                // and 300 give 100, while 600 and 300 give 0, which is shown as a full 300. A
                // one-step value of 0 makes the modulo throw DivideByZeroException.
                var seconds = questPointRecoverySeconds % oneQuestPointRecoverySeconds;
                return seconds == 0 ? oneQuestPointRecoverySeconds : seconds;
            }
        }

        /// <summary>デート点回復までの秒数 </summary>
        public long NextDatePointRecoverySeconds
        {
            get
            {
                // Same rule as the quest point version, applied to the date point timers.
                var seconds = datePointRecoverySeconds % oneDatePointRecoverySeconds;
                return seconds == 0 ? oneDatePointRecoverySeconds : seconds;
            }
        }

        public bool isLeaderMonster(long userMonsterId)
        {
            return leaderUserMonsterId == userMonsterId;
        }

        /// <summary>
        /// Returns gold unchanged unless it exceeds GlobalSetting.DisplayableGoldMax, in which case
        /// the cap is shown; the stored gold is not altered.
        /// </summary>
        public long DisplayableGold { get { return Math.Min(GlobalSetting.DisplayableGoldMax, gold); } }

        /// <summary>
        /// クライアント表示用睦み点最大値
        /// </summary>
        public long DisplayableStaminaMax { get { return Math.Min(GlobalSetting.DisplayableStaminaMax, questPoint); } }

        /// <summary>
        /// チュートリアルを完了しているか
        /// </summary>
        public bool IsFinishTutorial()
        {
            return tutorialStatus == TutorialStatus.Clear;
        }
    }
}
