/*
 * Fills a material monster cell with an icon, looked up by the material's id, and an owned-count
 * label, and turns the icon gray when the cell is disabled.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Common.MonsterCell
{
    public class MaterialMonsterCellController : Selririx.Framework.SelririxMonoBehaviour
    {
        public Image icon;
        public Text owned;

        public void SetMonster(MaterialMonster materialMonster, long ownedCount)
        {
            this.icon.sprite = MonsterResourceManager.Instance.ReadIconImage(materialMonster.id);
            // The count fills the {0} slot through the Formats extension.
            this.owned.text = "所持 {0}".Formats(ownedCount);
        }

        public void SetEnable(bool enable)
        {
            if (enable)
            {
                icon.color = Color.white;
            }
            else
            {
                icon.color = Color.gray;
            }
        }
    }

}
