/*
 * Holds the monster of one album cell and shows its icon, white when owned and tinted with
 * notOwnedColor (black unless set) when not; a tap hands the cell itself to onCellTap.
 */
using System;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.Album {

  /// <summary>
  /// 図鑑のモンスター1体のセル（未所持はシルエットで表示）
  /// </summary>
  public class AlbumMonsterCellController : SelririxMonoBehaviour {

    public Image iconImage;

    public Color notOwnedColor = Color.black;

    /// <summary>
    /// Empty by default, so an unhandled tap does nothing.
    /// </summary>
    public Action<AlbumMonsterCellController> onCellTap = (c) => { };

    bool isOwned;

    public WrappedUserMonster WrappedUserMonster { get; private set; }

    public bool IsOwned {
      get { return isOwned; }
      set {
        isOwned = value;
        iconImage.color = isOwned ? Color.white : notOwnedColor;
      }
    }

    public void SetMonster(WrappedUserMonster wrappedUserMonster) {
      WrappedUserMonster = wrappedUserMonster;
    }

    /// <summary>
    /// Call after SetMonster: the icon id comes from WrappedUserMonster's monster.
    /// </summary>
    public void LoadImage() {
      iconImage.overrideSprite = MonsterResourceManager.Instance.ReadIconImage(WrappedUserMonster.Monster.GetBattleImageId());
    }

    public void OnCellTap() {
      onCellTap(this);
    }
  }
}
