/*
 * Shows one quest mission's state. Everything stays hidden until SetMission is called. It then
 * shows a frame, a cleared mark when the mission is completed, a sprite for the reward kind and
 * the mission name.
 */
using Selririx.Moefan.Controllers.Common.MonsterCell;
using Selririx.Moefan.Data.Dao;
using Selririx.Moefan.Managers;
using Selririx.Moefan.Models.Entities;
using Selririx.Moefan.Utils;
using Selririx.Moefan.Utils.Extensions;
using UnityEngine;
using UnityEngine.UI;

namespace Selririx.Moefan.Controllers.TeamOrganization {
	public class MissionCompleteController : Selririx.Framework.SelririxMonoBehaviour {
		public Image clearFramesImage;
		public Image clearedImage;
		public Image treasureImage;

		public Sprite goldSprite;
		public Sprite stoneSprite;
		public Sprite gachaTicketSprite;
		public Sprite gachaPointSprite;
		public Sprite questPointSprite;
		public Sprite areaKeySprite;

		public Text description;


		/// <summary>
		/// Clears the text and hides all three images, so an object that has not been given a
		/// mission shows nothing.
		/// </summary>
		void Awake() {

			description.text = string.Empty;
			
			InitializeDisplay();
		}

		void InitializeDisplay() {
			clearFramesImage.enabled = false;
			clearedImage.enabled = false;
			treasureImage.enabled = false;
		}

		/// <summary>
		/// 報酬の情報が入ったクエストミッションを受け取り、現在の設定済ミッションを初期化し、データをセットする
		/// </summary>
		public void SetMission(QuestMission questMission) {
			Debug.Log("CALL SetMission");
			
			clearFramesImage.enabled = true;
			if (questMission.isCompleted)
			{
				clearedImage.enabled = true ;
			}
			else
			{
				clearedImage.enabled = false;
			}

			//報酬の情報のデータを受け取り
			QuestMissionReward reward = questMission.reward;


			treasureImage.enabled = true;
			// Resetting overrideSprite first means that if the switch throws, the image falls back
			// to its base sprite instead of showing a previous reward's sprite.
			treasureImage.overrideSprite = null;

			switch (reward.ItemKind)
			{
				case Item.Kind.Gold: treasureImage.overrideSprite = goldSprite; break;
				case Item.Kind.Stone: treasureImage.overrideSprite = stoneSprite; break;
				case Item.Kind.GachaTicket: treasureImage.overrideSprite = gachaTicketSprite; break;
				case Item.Kind.GachaPoint: treasureImage.overrideSprite = gachaPointSprite; break;
				case Item.Kind.QuestPoint: treasureImage.overrideSprite = questPointSprite; break;
				// Monster rewards take their icon from MonsterResourceManager, looked up by
				// itemId, instead of using a fixed sprite.
				case Item.Kind.Monster: treasureImage.overrideSprite = Framework.ApplicationSelririxMonoBehaviour<MonsterResourceManager>.Instance.ReadIconImage(reward.itemId);break;
				case Item.Kind.AreaKey: treasureImage.overrideSprite = areaKeySprite; break;

				// An unlisted kind throws after the frame and treasure image are already enabled
				// and before description is updated.
				default: throw new System.InvalidOperationException();

			}
			description.text = questMission.name;
		}
	}




}
