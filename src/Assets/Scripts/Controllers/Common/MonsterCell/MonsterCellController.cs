/*
 * Displays a monster as a tappable cell with an icon and an optional rarity overlay. SetMonster
 * stores the monster, loads its icon only when AutoImageLoad is on, and refreshes the overlay
 * chosen by InfoType. UnSet clears the monster, the icon override and the overlay. Taps are
 * forwarded to onTap along with the cell itself.
 */
using System;
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Managers;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
  public class MonsterCellController : Selririx.Framework.SelririxMonoBehaviour
	{
    public Image iconImage;

    public RarityInfoController rarityInfoController;

    public enum Info
    {
        Rarity,
        None,
    }

    private Info infoType;

    public Info InfoType
    {
        get
        {
            return this.infoType;
        }
        set
        {
            this.infoType = value;
            this.UpdateInfo();
        }
    }

    public bool AutoImageLoad
    {
        get;
        set;
    }

    public Monster Monster
    {
        get;
        private set;
    }

    public event Action<MonsterCellController> onTap = e => {
    };

    private void Awake()
    {
        // Off by default, so icons load only through an explicit LoadImage call unless a caller
        // turns this on.
        this.AutoImageLoad = false;
        // The setter's refresh does nothing yet because no monster is set.
        this.InfoType = Info.Rarity;
        this.ResetInfo();
    }

    public void OnTap()
    {
        this.onTap(this);
    }

    public void LoadImage()
    {
        // Needs a monster to be set. The icon comes from the monster's battle image id and goes
        // into the override sprite, which UnSet clears.
        var iconId = this.Monster.GetBattleImageId();
        this.iconImage.overrideSprite = MonsterResourceManager.Instance.ReadIconImage(iconId);
    }

    public void SetMonster(Monster monster)
    {
        this.Monster = monster;
        if (this.AutoImageLoad)
        {
            this.LoadImage();
        }
        this.UpdateInfo();
    }

    public void UnSet()
    {
        this.Monster = null;
        this.iconImage.overrideSprite = null;
        this.ResetInfo();
    }

    public bool IsSet()
    {
        return this.Monster != null;
    }

    private void UpdateInfo()
    {
        // Without a monster the overlay is left as it is, so an InfoType change takes effect at
        // the next SetMonster.
        if (this.Monster == null)
        {
            return;
        }
        switch (this.InfoType)
        {
            case Info.Rarity:
                {
                    this.rarityInfoController.Rarity = this.Monster.rarity;
                    this.rarityInfoController.Visibility = true;
                    break;
                }
            case Info.None:
                {
                    this.rarityInfoController.Visibility = false;
                    break;
                }
        }
    }

    private void ResetInfo()
    {
        this.rarityInfoController.Visibility = false;
    }
  }
}
