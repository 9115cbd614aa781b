/*
 * Displays one sacrifice slot. SetEnable stores a monster cell and shows its sprite at full
 * opacity along with its level, while SetDisable clears the cell, makes the icon fully transparent
 * and shows placeholder text ("-" by default). IsEnable reports whether a cell is held.
 */
using UnityEngine;
using UnityEngine.UI;
using Selririx.Framework;
using Selririx.Moefan.Controllers.Common.MonsterCell;

namespace Selririx.Moefan.Controllers.MonsterList
{
	public class MonsterListSacrificeIconController : SelririxMonoBehaviour
	{
		public Image iconImage;
		public Text levelLabel;
		public Text levelText;
		private UserMonsterCellController monsterCellController;
		private string originalLevelLabelText;

		public bool IsEnable
		{
			get { return monsterCellController != null; }
		}

		/// <summary>
		/// The label's text as set in the scene is cached here so SetEnable can restore it after
		/// SetDisable has blanked it. With no label, neither method touches it.
		/// </summary>
		private void Awake()
		{
			if (levelLabel != null)
			{
				originalLevelLabelText = levelLabel.text;
			}
		}

		public void SetLevelText(string text)
		{
			levelText.text = text;
		}

		public void SetEnable(UserMonsterCellController monsterCellController)
		{
			this.monsterCellController = monsterCellController;
			SetIconImageColorAlpha(1.0f);
			iconImage.overrideSprite = this.monsterCellController.GetSprite();
			SetLevelText(string.Format("{0}", this.monsterCellController.WrappedUserMonster.UserMonster.level));
			if (levelLabel != null && originalLevelLabelText != null) {
				levelLabel.text = originalLevelLabelText;
			}
		}

		public void SetDisable(string levelText = "-")
		{
			monsterCellController = null;
			SetIconImageColorAlpha(0.0f);
			iconImage.overrideSprite = null;
			SetLevelText(string.Format("{0}", levelText));
			if (levelLabel != null && originalLevelLabelText != null) {
				levelLabel.text = "";
			}
		}

		public UserMonsterCellController GetMonsterCellController()
		{
			return monsterCellController;
		}

		/// <summary>
		/// Color is a struct, so it is copied, changed and assigned back.
		/// </summary>
		private void SetIconImageColorAlpha(float alpha)
		{
			Color color = iconImage.color;
			color.a = alpha;
			iconImage.color = color;
		}
	}
}
