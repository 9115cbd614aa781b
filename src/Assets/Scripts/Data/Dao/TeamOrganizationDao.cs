/*
 * Stores team setups per area and level in TeamOrganization.dat, each stamped with its save time.
 * Save keeps one record per area and level pair, and lookups fall back to the most recently saved
 * setup.
 */
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using System;
using System.Collections.Generic;
using UniLinq;

namespace Selririx.Moefan.Data.Dao
{
    public class TeamOrgnaizationDao : DaoListBase<TeamOrganization>
    {
        public TeamOrgnaizationDao()
            : base("TeamOrganization.dat")
        {
        }

        /// <summary>
        /// When no record matches both areaId and level, returns the newest setup from any area or
        /// level, so the result is None only when nothing has been saved.
        /// </summary>
        public Option<TeamOrganization> FindByAreaIdAndLevel(long areaId, int level)
        {
            Option<TeamOrganization> teamOrganization = SelectAll().Filter(l => l.areaId == areaId && l.level == level).FirstOption();
            if (teamOrganization.IsDefined())
            {
                return teamOrganization;
            }
            return FindLatest();
        }

        public Option<TeamOrganization> FindLatest()
        {
            // Sorting by saveTime descending puts the newest setup first; an empty list gives
            // None.
            List<TeamOrganization> list = SelectAll().OrderByDescending(a => a.saveTime).ToList();
            return list.FirstOption();
        }

        /// <summary>
        /// Stamps the record with local time in milliseconds (ticks / 10,000, e.g. 15,000,000 ticks
        /// → 1,500), removes any record with the same area and level, appends the new one and saves
        /// the whole list.
        /// </summary>
        public void Save(long areaId, int level, List<TeamOrganizationDetail> details)
        {
            List<TeamOrganization> data = SelectAll();

            //保存時間
            long saveTime = DateTime.Now.Ticks / TimeSpan.TicksPerMillisecond;

            // 新しいデータ
            var teamOrganization = new TeamOrganization
            {
                areaId = areaId,
                level = level,
                saveTime = saveTime,
                details = details,
            };

            // エリアIDとレベルが同じものがあれば削除する
            List<TeamOrganization> newTeamOrganization = data.Filter(l => l.areaId != areaId || l.level != level);

            newTeamOrganization.Add(teamOrganization);

            Save(newTeamOrganization);
        }
    }
}
