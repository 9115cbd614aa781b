/*
 * Tracks whether notices have been read by combining a flag in MemoryStorageManager with a
 * NoticeStatus record loaded from its DAO. IsRead accepts either a set flag or a lastReadAt on
 * today's calendar date.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Data.Dao;

namespace Selririx.Moefan.Services
{
    public class NoticeReadService
    {
        private NoticeStatusDao noticeStatusDao;

        public NoticeReadService()
        {
            // The DAO is created here rather than injected.
            noticeStatusDao = new NoticeStatusDao();
        }

        public bool IsRead()
        {
            Option<bool> isReadOption = ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Load<bool>(MemoryStorageManager.StorageKey.IsReadNotice);
            // A true flag answers at once; a missing or false flag falls through to the date
            // check.
            if (isReadOption.IsDefined() && isReadOption.Get())
            {
                return true;
            }
            NoticeStatus status = noticeStatusDao.LoadOrNew();
            DateTime now = DateTime.Now;
            // Only year, month and day are compared, so reading at 23:59 counts until midnight,
            // and a check at 00:01 the next day is false unless the flag is set.
            return (status.lastReadAt.Year == now.Year && status.lastReadAt.Month == now.Month && status.lastReadAt.Day == now.Day);
        }

        public void SetAsRead()
        {
            // SetAsRead writes both the flag and the timestamp, so either check in IsRead succeeds
            // afterwards.
            ApplicationSelririxMonoBehaviour<MemoryStorageManager>.Instance.Save(MemoryStorageManager.StorageKey.IsReadNotice, true);

            NoticeStatus status = noticeStatusDao.LoadOrNew();
            status.lastReadAt = DateTime.Now;
            noticeStatusDao.Save(status);
        }
    }
}
