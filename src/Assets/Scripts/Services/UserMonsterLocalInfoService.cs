/*
 * Keeps per-monster data on the device only, through UserMonsterLocalInfoDao. It reads a monster's
 * last dated time, and writes it by updating the stored record or by creating one when none exists
 * for that id.
 */
namespace Selririx.Moefan.Services
{
    using Selririx.Framework;
    using Selririx.Moefan.Data;
    using Selririx.Moefan.Data.Dao;
    using Selririx.Moefan.Data.Api;
    using Selririx.Moefan.Managers;
    using Selririx.Moefan.Models.Entities;
    using Selririx.Moefan.Utils;
    using System;
    using UnityEngine;
    using UnityEngine.UI;

    public class UserMonsterLocalInfoService
    {
        private UserMonsterLocalInfoDao userMonsterLocalInfoDao;

        public UserMonsterLocalInfoService()
        {
            userMonsterLocalInfoDao = new UserMonsterLocalInfoDao();
        }

        public Option<DateTime> GetLastDatedTime(long userMonsterId)
        {
            Option<UserMonsterLocalInfo> userMonsterLocalInfoOption = userMonsterLocalInfoDao.FindByUserMonsterId(userMonsterId);

            // No record for the id yields None; a found record returns its own LastDatedTime
            // option as is.
            if (userMonsterLocalInfoOption.IsDefined())
            {
                return userMonsterLocalInfoOption.Get().LastDatedTime;
            }
            else
            {
                return new None<DateTime>();
            }
        }

        public void SetLastDatedTime(long userMonsterId, DateTime lastDatedTime)
        {
            // The new record is built as an ordinary argument, so NewUserMonsterLocalInfo runs on
            // every call, even when a record is found.
            UserMonsterLocalInfo userMonsterLocalInfo = userMonsterLocalInfoDao.FindByUserMonsterId(userMonsterId)
                .GetOrElse(userMonsterLocalInfoDao.NewUserMonsterLocalInfo(userMonsterId)
            );

            // Stored as DateTime.ToString() text, which uses the current culture's default format.
            userMonsterLocalInfo.lastDatedTime = lastDatedTime.ToString();

            userMonsterLocalInfoDao.Set(userMonsterLocalInfo);
        }
    }
}
