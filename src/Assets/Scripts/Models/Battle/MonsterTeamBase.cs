/*
 * Base for teams that hold a typed list of battle monsters and forward action listeners to each
 * member.
 */
using System;
using System.Collections.Generic;

namespace Selririx.Moefan.Models.Battle
{
  public abstract class MonsterTeamBase<T> : BattleObject, MonsterTeam where T : BattleMonster
  {
    protected List<T> monsters;

    /// <summary>
    /// Keeps the caller's list reference rather than a copy, so later changes to that list show up
    /// in the team.
    /// </summary>
    public MonsterTeamBase(List<T> monsters)
    {
      this.monsters = monsters;
    }

    public virtual List<T> GetMonsters()
    {
      return monsters;
    }

    public void AddOnAction(Action<BattleMonsterAction> action)
    {
      // Subscribes only the members returned at call time; a monster added afterwards does not get
      // the listener. Subclasses overriding GetMonsters change which members are affected.
      GetMonsters().ForEach(e => e.onActionBeforeListener += action);
    }

    public void RemoveOnAction(Action<BattleMonsterAction> action)
    {
      GetMonsters().ForEach(e => e.onActionBeforeListener -= action);
    }
  }
}
