/*
 * Owns the quest cells under this object: each SetQuestCellList call adds one cell and records its
 * controller, and the first and last cells' buttons can be fetched as options.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Selririx.Moefan.Data.Dao;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;

namespace Selririx.Moefan.Controllers.Quest
{
	public class QuestCellListController : SelririxMonoBehaviour
	{
		public GameObject questCellPrefab;
		private List<QuestCellController> questCellControllers;

		private void Awake()
		{
			questCellControllers = new List<QuestCellController>();
		}

		public void SetQuestCellList(Models.Entities.Quest quest, Action<QuestCellController> onTap)
		{
			var questObj = InstantiateAsChild(questCellPrefab);

			var questController = questObj.GetComponent<QuestCellController>();
			questController.SetQuest(quest);
			questController.onTap += onTap;
			questCellControllers.Add(questController);
		}

		public void Reset()
		{
			// Destroys the cell objects and forgets their controllers; the list is created in
			// Awake, so it is not null here.
			foreach (Transform child in transform)
			{
				UnityEngine.Object.Destroy(child.gameObject);
			}

			questCellControllers.Clear();
		}

		public Option<Button> GetFirstQuestTapButtonOption()
		{
			// Both lookups return none when no cells have been added since the last Reset.
			return (questCellControllers.FirstOption()).Map((c) => { return c.GetTapButton(); });
		}

		public Option<Button> GetLastQuestTapButtonOption()
		{
			return (questCellControllers.LastOption()).Map((c) => { return c.GetTapButton(); });
		}
	}
}
