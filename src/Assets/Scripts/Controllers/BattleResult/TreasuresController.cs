/*
 * Builds and opens the treasure cells for the monsters gained in a battle. Initialize pairs each
 * gained monster, by position, with the slot object of the same index in treasures. It
 * instantiates a cell prefab into that slot, gives the slot's grid layout the treasure sizing, and
 * initializes the cell controller. OpenTreasures then opens the cells one after another in a
 * coroutine. When a cell finishes opening, its slot switches to the monster-cell sizing. After the
 * last cell, onOpenTreasuresAfter is raised.
 */
using UnityEngine;
using UnityEngine.UI;
using System.Collections;
using System.Collections.Generic;
using Selririx;
using Selririx.Framework;
using Selririx.Moefan.Controllers;
using Selririx.Moefan.Controllers.Common.TreasureCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.BattleResult {
  public class TreasuresController : SelririxMonoBehaviour {
    public List<GameObject> treasures;
    public GameObject treasureCellPrefab;
    public Vector2 tresureCellSize;
    public RectOffset tresureCellPadding;
    public Vector2 userMonsterCellSize;
    public RectOffset userMonsterCellPadding;

    MonsterParameterDao monsterParameterDao;
    List<TreasureCellController> cellControllers;

    /// <summary>
    /// Starts with an empty handler, so raising the event needs no null check.
    /// </summary>
    public event System.Action onOpenTreasuresAfter = () => {};

    /// <summary>
    /// treasures must have at least as many slots as there are gained monsters. Each monster also
    /// needs a parameter record, because the lookup is unwrapped with GetOrException.
    /// </summary>
    public void Initialize(List<GotUserMonster> gotUserMonsters) {
      monsterParameterDao = new MonsterParameterDao();
      cellControllers = new List<TreasureCellController>();
      gotUserMonsters.ZipWithIndex().ForEach((l) => {
        var gotUserMonster = l.Item1;
        var monster = gotUserMonster.monster.monster;
        var monsterParameter = monsterParameterDao.FindBy(monster).GetOrException();
        var wrappedUserMonster = new WrappedUserMonster(gotUserMonster.monster, monsterParameter);
        var index = l.Item2;
        var gameObject = treasures[index];
        var cell = Instantiate<GameObject>(treasureCellPrefab);
        gameObject.AppendChild(cell);
        var panelLayout = gameObject.GetComponent<UnityEngine.UI.GridLayoutGroup>();
        panelLayout.padding = tresureCellPadding;
        panelLayout.cellSize = tresureCellSize;
        var controller = cell.GetComponent<TreasureCellController>();
        controller.Initialize(wrappedUserMonster, gotUserMonster.isFirst);
        cellControllers.Add(controller);
      });
    }

    public void OpenTreasures() {
      StartCoroutine(DoOpenTreasures());
    }

    IEnumerator DoOpenTreasures() {
      // wait is set before each Open and cleared in its callback. The loop below yields a frame at
      // a time until then, so the next cell starts only after the previous one has opened.
      var wait = false;
      foreach(var cellController in cellControllers) {
        wait = true;
        cellController.Open(() => {
          // The cell's parent is its slot, so only that slot's grid changes to the monster sizing.
          var panelLayout = cellController.transform.parent.GetComponent<UnityEngine.UI.GridLayoutGroup>();
          panelLayout.padding = userMonsterCellPadding;
          panelLayout.cellSize = userMonsterCellSize;
          wait = false;
        });
        while (wait) {
          yield return new WaitForEndOfFrame();
        }
      }
      // With no cells, this runs during the OpenTreasures call itself, because StartCoroutine runs
      // the coroutine up to its first yield at once.
      onOpenTreasuresAfter();
    }
  }
}
