/*
 * Keeps the list of battle participants that can take EX abilities: the player team and its
 * monsters, plus any added later.
 */
using System;
using System.Collections.Generic;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;

using UnityEngine;

namespace Selririx.Moefan.Managers.Battle
{
  /// <summary>
  /// EX能力管理
  /// </summary>
  public class ExtraStatusManager : SelririxMonoBehaviour
  {
    private List<ExtraStatusAcceptable> extraStatusAcceptableList = null;

    /// <summary>
    /// Must run before either Add method, which otherwise find the list null; calling it again
    /// starts a fresh list.
    /// </summary>
    public void Initialize(PlayerMonsterTeam playerTeam)
    {
			extraStatusAcceptableList = new List<ExtraStatusAcceptable>();

			//プレイヤーとモンスターをリストに加える
			extraStatusAcceptableList.Add(playerTeam);
			extraStatusAcceptableList.AddRange(playerTeam.GetMonsters().ToArray());
    }

    public void AddExtraStatusAcceptable(ExtraStatusAcceptable e)
    {
      extraStatusAcceptableList.Add(e);
    }

    public void AddExtraStatusAcceptables<T>(List<T> e) where T: ExtraStatusAcceptable
    {
      extraStatusAcceptableList.AddRange(e.ToArray());
    }

    public void Progress()
    {
    }
  }
}
