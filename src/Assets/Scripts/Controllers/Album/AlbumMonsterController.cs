/*
 * Builds a grid with one cell per album entry, each showing a monster built in memory at full
 * growth. It then counts the owned cells, reorders the grid through the sort option controller and
 * loads the cell images. SetCells has to run first, because ShowRace, Sort and the image load all
 * read albumMonsterCells. The opened flag lets only one detail overlay open at a time. The
 * back-key action pushed in Initialize is popped again in OnCloseButton.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common;
using Selririx.Moefan.Controllers.Common.GlobalMenu;
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Controllers.MonsterList;
using Selririx.Moefan.Controllers.MonsterList.Sort;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;
using UniRx;
using UniLinq;

namespace Selririx.Moefan.Controllers.Album {

  public class AlbumMonsterController : OverlayWindowContentController {

    public GameObject albumMonsterCellPrefab;

    public GameObject monsterDetailWindowPrefab;

    public GameObject gridObject;

    public Text gotCount;

    public Text myWifeRaceCount;

    public MonsterListSortOptionController sortOptionController;
    
    /// <summary>
    /// Sort replaces this list, so after Initialize its order matches the sibling order under
    /// gridObject.
    /// </summary>
    List<AlbumMonsterCellController> albumMonsterCells;

    List<AlbumMonster> albumMonsters;

    object lockObject = new object();

    bool opened;

    void Start(){
      Initialize();
    }

    public void Initialize()
    {
      SetCells();
      ShowRace();
      Sort();
      StartCoroutine(AllMonsterImageLoad());
      AndroidBackKeyManager.Instance.PushBackKeyAction(() => {
        Close();
      });
    }

    /// <summary>
    /// Each album entry gets a UserMonster made here rather than loaded. Its id is the monster id,
    /// its level is the parameter's max level with that level's exp, its love level is 5 and every
    /// skill is at level 1.
    /// </summary>
    void SetCells(){
      var userMonsterDao = new UserMonsterDao();
      var monsterParameterDao = new MonsterParameterDao();
      var albumMonsterDao = new AlbumMonsterDao();
      var currentUserId = UserDataManager.Instance.CurrentUser.id;

      albumMonsters = albumMonsterDao.SelectAll();
      var monsters = albumMonsters.Map<AlbumMonster, UniRx.Tuple<WrappedUserMonster, AlbumMonster>>(
        albumMonster => {
          var monsterParameter = monsterParameterDao.FindBy(albumMonster.monster).Get();
          var userMonster = new UserMonster();
          userMonster.id = albumMonster.monster.id;
          userMonster.userId = currentUserId;
          userMonster.level = monsterParameter.GetMaxLevel();
          userMonster.exp = monsterParameter.GetLevelByLevel(userMonster.level).Get().exp;
          userMonster.monster = albumMonster.monster;
          userMonster.currentLoveLevel = new MonsterLoveLevel();
          userMonster.currentLoveLevel.level = 5;
          userMonster.nextLoveLevel = userMonster.currentLoveLevel;
          userMonster.skill1Level = 1;
          userMonster.skill2Level = 1;
          userMonster.skill3Level = 1;
          return new UniRx.Tuple<WrappedUserMonster, AlbumMonster>(new WrappedUserMonster(userMonster, monsterParameter), albumMonster);
        }
      );
      albumMonsterCells = new List<AlbumMonsterCellController>();
      foreach (var monster in monsters)
      {
        var albumMonsterCellObject = Instantiate(albumMonsterCellPrefab);
        albumMonsterCellObject.transform.SetParent(gridObject.transform, false);
        var albumMonsterCell = albumMonsterCellObject.GetComponent<AlbumMonsterCellController>();
        albumMonsterCell.onCellTap = OnCellTap;
        albumMonsterCell.SetMonster(monster.Item1);
        // A cell counts as owned when the album entry says so or when the user holds a monster
        // whose battle image id matches. Either source alone is enough.
        albumMonsterCell.IsOwned = (monster.Item2.isOwned || userMonsterDao.IsOwnedByMonsterId(monster.Item1.Monster.GetBattleImageId()));

        albumMonsterCells.Add(albumMonsterCell);
      }
    }
    
    IEnumerator AllMonsterImageLoad(){
      // LoadImage runs for every cell before yield break, so all the images are requested in the
      // coroutine's first step.
      AlbumMonsterCellController[] _cells = albumMonsterCells.ToArray();
      foreach (AlbumMonsterCellController cell in _cells){
        cell.LoadImage();
      }
      yield break;
    }

    public void OnCloseButton()
    {
      Close();
      // Pops the back-key action that Initialize pushed.
      AndroidBackKeyManager.Instance.DeleteFirstBackKeyAction();
    }

    void ShowRace(){
      gotCount.text = "{0}".Formats(albumMonsterCells.Filter((AlbumMonsterCellController c) => {
        return c.IsOwned;
      }).Count());
      var albumInfoDao = new AlbumInfoDao();
      var albumInfo = albumInfoDao.LoadOrException();
      myWifeRaceCount.text = "{0}".Formats(albumInfo.myWifeRaceCount);
    }

    public void OnCellTap(AlbumMonsterCellController cellController) {
      // Repeat taps are ignored while opened is set. It is cleared by the overlay's close
      // listener, or at once when no album entry matches the tapped cell.
      if (opened == true) return;
      opened = true;
      var albumMonsterOption = albumMonsters.Filter(l => {
        // This match works because SetCells gave each UserMonster the id of its album monster.
        return l.monster.id == cellController.WrappedUserMonster.UserMonster.id;
      }).FirstOption();

      if (albumMonsterOption.IsDefined()) {
        var controller = GlobalMenuManager.Instance.OpenOverlay<UserMonsterDetailWindowController>(monsterDetailWindowPrefab);
        controller.onCloseListener += () => {
            opened = false;
        };
          controller.SetMonster(cellController.WrappedUserMonster, true, false);
      } else {
          opened = false;
      }
    }

    void Sort()
    {
      // The sort controller receives only the wrapped monsters. The cells are then rebuilt in that
      // list's order after the call, by finding the first cell with the same UserMonster id. With
      // duplicate ids, that first cell is found each time.
      var cellControllers = albumMonsterCells.Map(c => c.WrappedUserMonster);
      sortOptionController.Sort(cellControllers);
      var _albumMonsterCells = new List<AlbumMonsterCellController>(albumMonsterCells);
      albumMonsterCells = new List<AlbumMonsterCellController>(cellControllers.Count);
      foreach (var userMonster in cellControllers)
      {
        var cellOption = _albumMonsterCells.FindOption(c => { 
          return c.WrappedUserMonster.UserMonster.id == userMonster.UserMonster.id;
        });
        cellOption.Each(c => {
          albumMonsterCells.Add(c);
        });
      }
      foreach (var c in albumMonsterCells)
      {
        // Moving each cell to the last sibling in turn copies the list order into the grid. For
        // cells A, B, C sorted to C, A, B: C goes last, then A after it, then B, which leaves C,
        // A, B.
        c.gameObject.transform.SetAsLastSibling();
      }
    }
  }

}
