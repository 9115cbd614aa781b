/*
 * Persists the quest transaction and clears related data with it, using its own DAOs for the
 * battle session and the quest start request.
 */
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Data.Dao
{
    public class QuestTransactionDao : DaoBase<QuestTransaction>
    {
        BattleSessionDao battleSessionDao;
        QuestStartRequestDao questStartRequestDao;

        public QuestTransactionDao()
            : base("QuestTransaction.dat")
        {
            battleSessionDao = new BattleSessionDao();
            questStartRequestDao = new QuestStartRequestDao();
        }

        public override void Save(QuestTransaction t)
        {
            // QuestTransactionを保存したらバトル中の情報は不要になるため削除を行う
            questStartRequestDao.Delete();
            // The start request is removed before the transaction is written, and the battle
            // session is left in place.
            base.Save(t);
        }

        public override void Delete()
        {
            // A plain Delete also removes the battle session.
            Delete(true);
        }

        /// <summary>
        /// Pass false to keep the battle session; the start request and the transaction are still
        /// removed.
        /// </summary>
        public void Delete(bool deleteBattleSession)
        {
            if (deleteBattleSession)
            {
                battleSessionDao.Delete();
            }
            questStartRequestDao.Delete();
            base.Delete();
        }
    }
}
