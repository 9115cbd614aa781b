/*
 * Writes the player monster's name, read from Param.Monster.name, into the Text on the same
 * GameObject. Awake caches that Text, so Initialize must run after Awake.
 */
using UnityEngine;
using Selririx.Framework;
using Selririx.Moefan.Models.Battle;
using Selririx.Moefan.Models.Entities;
using UnityEngine.UI;


namespace Selririx.Moefan.Controllers.Battle
{
	public class PlayerStatusPanelNameTextController : SelririxMonoBehaviour
	{
		Text text;
		PlayerBattleMonster playerMonster;

		void Awake()
		{
			text = GetComponent<Text>();
		}

		public void Initialize(PlayerBattleMonster playerMonster)
		{
			this.playerMonster = playerMonster;

			text.text = this.playerMonster.Param.Monster.name;
		}
	}
}
