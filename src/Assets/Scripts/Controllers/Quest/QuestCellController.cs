/*
 * Renders one quest cell with its name, new and cleared icons, quest points and one marker per
 * mission, and forwards taps to onTap subscribers with itself as the argument.
 */
using UnityEngine;
using UnityEngine.UI;
using System;
using System.Collections.Generic;
using Selririx.Moefan.Data.Dao;
using Selririx.Framework;
using Selririx.Moefan.Models.Entities;

namespace Selririx.Moefan.Controllers.Quest
{
	using Quest = Selririx.Moefan.Models.Entities.Quest;
	public class QuestCellController : SelririxMonoBehaviour
	{
		public Text nameText;
		public Image newIconImage;
		public Image clearIconImage;
		public Text questPointText;
		public GameObject missionObject;
		public List<GameObject> missionImageObjects;
		public List<Image> missionCheckImages;

		public Quest quest { get; private set; }

		private PlayedQuestDao playedQuestDao;
		private ClearedQuestDao clearedQuestDao;

		public event Action<QuestCellController> onTap {
			add { _onTap += value; }
			remove { _onTap -= value; }
		}
		private Action<QuestCellController> _onTap = (e) => { };

		private void Awake()
		{
			playedQuestDao = new PlayedQuestDao();
			clearedQuestDao = new ClearedQuestDao();
            // Hides every mission marker up front so SetQuest only has to show the ones the quest
            // uses.
            InitializeDisplay();
		}
        
        private void InitializeDisplay()
        {
            foreach (GameObject obj in missionImageObjects)
            {
                obj.SetActive(false);
            }
        }

		public void OnTap()
		{
			_onTap(this);
		}

		public void SetQuest(Quest quest)
		{
			this.quest = quest;

			nameText.text = quest.name;
			newIconImage.enabled = !playedQuestDao.IsPlayedByQuestId(quest.id);
			clearIconImage.enabled = clearedQuestDao.IsClearedByQuestId(quest.id);
			questPointText.text = string.Format("{0}", quest.questPoint);

			// Both mission lists are indexed by mission position, so a quest must not have more
			// missions than either list has entries; each shown marker's check is on only when
			// that mission is completed.
			for (int i = 0; i < quest.missions.Count; i++)
			{
				missionImageObjects[i].SetActive(true);

				if (quest.missions[i].isCompleted)
				{
				    missionCheckImages[i].enabled = true;
				}
				else
				{
                    missionCheckImages[i].enabled = false;
				}
			}
		}

		public Button GetTapButton()
		{
			return GetComponent(typeof(Button)) as Button;
		}
	}
}
