/*
 * Values for one player level: the level number, its quest point and friend limits, and an exp
 * threshold.
 */
namespace Selririx.Moefan.Models.Entities
{
    public class UserLevel
    {
        public int level;
        public int maxQuestPoint;
        public int maxFriendCount;
        /// <summary>次レベルアップ時に必要な経験値。0の場合はレベルアップ不可能</summary>
        public long exp;
    }
}
