/*
 * Tests AreaDao's file storage and its open-area filter. EngineHost.Reset drops what a DAO holds
 * in memory, so a reset between a save and a read makes the read come from the file. Dispose
 * resets, deletes the areas and resets again, so other tests start with none. NewArea builds an
 * area open since 2020, with the given category, close time and weekday list, and one capacity
 * entry.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using Xunit;

namespace Moefan.Tests
{
    public class DataDaoTests : IDisposable
    {
        public void Dispose()
        {
            // leave no areas behind for the other tests
            EngineHost.Reset();
            new AreaDao().Delete();
            EngineHost.Reset();
        }

        private static Area NewArea(long id, string category, DateTime close, string daysOfWeek)
        {
            var area = new Area();
            area.id = id;
            area.name = "area" + id;
            area.category = category;
            area.openTime = "2020-01-01 00:00:00";
            // The close time is written in the same fixed format as openTime.
            area.closeTime = close.ToString("yyyy-MM-dd HH:mm:ss");
            area.daysOfWeek = daysOfWeek;
            area.capacities = new List<AreaTeamCapacity> { new AreaTeamCapacity { level = 1, capacity = 3 } };
            return area;
        }

        [Fact]
        public void ListSavedByOneDaoIsReadFromItsFileByANewDao()
        {
            EngineHost.Reset();
            var future = DateTime.Now.AddYears(1);
            new AreaDao().Save(new List<Area> { NewArea(1, "Normal", future, null) });
            // Add appends to the list that Save wrote, giving ids 1 and then 2, in that order.
            new AreaDao().Add(NewArea(2, "Special", future, null));

            EngineHost.Reset(); // a new scene: the list is no longer held in memory
            var areas = new AreaDao().SelectAll();

            Assert.Equal(new long[] { 1, 2 }, areas.Select(a => a.id));
            Assert.Equal("Special", areas[1].category);
            Assert.Equal(3, areas[1].GetCapacity(1));
        }

        [Fact]
        public void FindOpenedByCategoryKeepsOnlyOpenAreasOfThatCategory()
        {
            EngineHost.Reset();
            var now = DateTime.Now;
            // Weekday names are cut to their first three letters, for example Monday becomes Mon.
            var today = now.DayOfWeek.ToString().Substring(0, 3);
            var tomorrow = now.AddDays(1).DayOfWeek.ToString().Substring(0, 3);
            // Area 2 closed yesterday, area 3 has another category and area 4 opens only tomorrow,
            // so all three must be left out. Area 1 has no weekday limit and area 5 lists today.
            new AreaDao().Save(new List<Area> {
                NewArea(1, "Normal", now.AddDays(1), null),
                NewArea(2, "Normal", now.AddDays(-1), null),
                NewArea(3, "Special", now.AddDays(1), null),
                NewArea(4, "Normal", now.AddDays(1), tomorrow),
                NewArea(5, "Normal", now.AddDays(1), tomorrow + "," + today),
            });

            var opened = new AreaDao().FindOpenedByCategory(now, Area.Category.Normal);

            Assert.Equal(new long[] { 1, 5 }, opened.Select(a => a.id));
        }

        [Fact]
        public void BrokenFileReadsAsNoData()
        {
            EngineHost.Reset();
            new AreaDao().Save(new List<Area> { NewArea(1, "Normal", DateTime.Now.AddDays(1), null) });
            // Overwrites the file AreaDao saved to with text that cannot be read as area data.
            File.WriteAllText(FileStorageManager.ResourcePath + "/Db/Area.dat", "broken");

            EngineHost.Reset();
            var dao = new AreaDao();

            // An unreadable file counts as no data: Load is empty and SelectAll returns an empty
            // list, with no exception.
            Assert.False(dao.Load().IsDefined());
            Assert.Empty(dao.SelectAll());
        }
    }
}
